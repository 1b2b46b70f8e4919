// Namespaces that the files import and that hold nothing they use.
namespace Canis.anonymous { }
namespace Canis.platform { }
namespace Canis.runtimedb { }
namespace solnerex.core.networking.messages { }
namespace solnerex.iap.claims.commands { }
namespace solnerex.iap.models { }
namespace solnerex.utils.exceptions { }
