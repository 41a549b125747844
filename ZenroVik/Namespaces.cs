// Namespaces that the models import but that hold no type; they are declared here so the
// using directives resolve.
namespace ZenroVik.Karaoke
{
}

namespace ZenroVik.Manager
{
}

namespace ZenroVik.Menu
{
}

namespace ZenroVik.UIComponent
{
}
