// Namespaces of the framework that the game only imports (GUIObject); they hold no types.
namespace DeepThought.XML
{
}

namespace DeepThought.Nodes
{
}
