// Namespaces of the game that files import and that hold no type of this code: the types the files
// use from them are all found elsewhere, so each namespace is only declared here.
namespace nsCommonNW {}
namespace CommonProtocol {}
namespace ProtocolListener {}
namespace GameProtocolStruct {}
namespace ProtocolEnum {}
namespace TowerDefense.Common {}
namespace TowerDefense.Distributions {}
namespace Utility {}
namespace TDTDSystem {}
namespace TDUIComponent {}
