using System.Runtime.CompilerServices;

// The scale driver that calls the protocol class is not in the project: the examples do its part.
[assembly: InternalsVisibleTo("Examples")]
[assembly: InternalsVisibleTo("Backend.Tests")]
