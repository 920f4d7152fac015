// Namespaces that the controllers import and that hold nothing of their own.
namespace UI { }
namespace UI.Component { }
namespace Fentanor.Behaviour { }
namespace Fentanor.Type.NodeData { }
