/*
 * Creates an AssemblyLoader inside a given AppDomain and returns a proxy to it. Because the class
 * derives from MarshalByRefObject, calls on that proxy run in the other domain.
 */
using System;
using System.Reflection;

namespace WPManager {
  public enum FileType
  {
    Assembly,
    Solution,
    Cab
  }

  public class Loader : MarshalByRefObject
  {
    public static AssemblyLoader GetLoader(AppDomain domain)
    {
      return (AssemblyLoader)domain.CreateInstanceAndUnwrap(Assembly.GetEntryAssembly().GetName().Name,
                                                                    typeof(AssemblyLoader).FullName, true,
                                                                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.CreateInstance,
                                                                    null, null, null, null, null);
    }
  }
}
