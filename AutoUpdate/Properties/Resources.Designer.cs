using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace AutoUpdate.Properties
{
  [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [DebuggerNonUserCode]
  internal class Resources
  {
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal Resources()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager
    {
      get
      {
        if (object.ReferenceEquals(AutoUpdate.Properties.Resources.resourceMan, null))
          AutoUpdate.Properties.Resources.resourceMan = new ResourceManager("AutoUpdate.Properties.Resources", typeof (AutoUpdate.Properties.Resources).Assembly);
        return AutoUpdate.Properties.Resources.resourceMan;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static CultureInfo Culture
    {
      get
      {
        return AutoUpdate.Properties.Resources.resourceCulture;
      }
      set
      {
        AutoUpdate.Properties.Resources.resourceCulture = value;
      }
    }
  }
}
