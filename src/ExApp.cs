/*
 * Plug-in application part whose shutdown hook only reports success.
 */
using Autodesk.Revit.UI;

namespace DRATAVIO.Catalog
{
    public partial class ExApp : IExternalApplication
    {
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }
    }
}
