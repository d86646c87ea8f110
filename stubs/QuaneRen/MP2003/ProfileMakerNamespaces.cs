// Stand-in for host platform namespaces that ProfileMaker's Settings.cs imports without using a type
// from them: one marker type each, so that the using directives resolve.
namespace QuaneRen.MP2003.Interface { internal static class ProfileMakerImport { } }
namespace QuaneRen.MP2003.Interface.Lib { internal static class ProfileMakerImport { } }
namespace QuaneRen.MP2003.Interface.Lib.Mask { internal static class ProfileMakerImport { } }
namespace QuaneRen.MP2003.Interface.Provider { internal static class ProfileMakerImport { } }
namespace QuaneRen.MP2003.Interface.Reference { internal static class ProfileMakerImport { } }
namespace QuaneRen.MP2003.Collections { internal static class ProfileMakerImport { } }
namespace QuaneRen.MP2003.SharedModules { internal static class ProfileMakerImport { } }
