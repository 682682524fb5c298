// Namespaces the game imports with nothing of its own in them; a namespace exists only with a type.
namespace GameMasterClasses { class NamespaceAnchor { } }
namespace Stores { class NamespaceAnchor { } }
namespace BB3.Analytics { class NamespaceAnchor { } }
