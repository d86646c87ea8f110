namespace ServerPosBcService.PosBcMessages.Request
{
    // Breaks the type of user authority into access levels.  Some operartions require elevated access
    // as provided by an operator or manager.  In some deployments the manager is also refered to as the supervisor.
    // A customer is typically the owner of the transaction that is being processed and typically does not have
    // special powers provided by an elevated access level such as operator or supervisor.
    public enum AuthorityLevelType
    { 
        /// <summary>
        /// The declared order is not the order of rising authority, since Manager comes before
        /// Operator, so comparing values numerically does not rank access.
        /// </summary>
        Customer, // Normal access (non-elevated)
        Manager,  // Manager or Supervisor authority level
        Operator  // Operator authority level
    };
}
