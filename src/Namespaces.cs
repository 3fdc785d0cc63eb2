// The namespaces that some scripts name in a using directive; nothing in them is used.
namespace FSLevelSharingTypes { }
namespace Tool { }
namespace Effect { }
