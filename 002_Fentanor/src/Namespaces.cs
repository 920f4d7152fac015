// Namespaces that the AI core imports and that hold nothing of their own.
namespace Anomaly { }
namespace Fentanor.FFI { }
namespace Fentanor.Binding { }
namespace Fentanor.Util { }
namespace Fentanor.File.Json { }
namespace Fentanor.Systems { }
namespace Fentanor.Interface { }
namespace Fentanor.Tween { }
namespace Fentanor.AI.Core.Msa.Entity { }
namespace Fentanor.AI.Core.Msa.Proxy { }
namespace Fentanor.AI.Core.Msa.Data { }
namespace Fentanor.AI.Core.Msa.Object { }
namespace Fentanor.AI.Core.Msa.State.Input { }
namespace Fentanor.AI.Core.Msa.State.Output { }
namespace Fentanor.AI.Core.Msa.Module.Movements { }
