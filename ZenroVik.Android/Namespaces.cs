// Namespaces that the app's files import but that hold no type; they are declared here so the
// using directives resolve.
namespace Cyrodor.FileSystem.Core.API
{
}

namespace Cyrodor.UI.Core.API
{
}

namespace Cyrodor.UI.Core.View.Interface
{
}

namespace StingrayUICore.Event
{
}
