/*
 * Reads the product name and file version declared as attributes on the assembly whose code calls
 * these extension methods. The Application instance is only checked for null and is otherwise
 * unused.
 */
using System;
using System.Reflection;
using System.Windows;

namespace Quatetec.Toolkit
{
    public static class AssemblyAttributeExtension
    {
        public static string GetProduct(this Application value)
        {
            if (value == null)
                return null;

            // GetCallingAssembly resolves to the caller's assembly, not this toolkit's, so an app
            // gets its own product and version.
            object[] attributes = Assembly.GetCallingAssembly().GetCustomAttributes(typeof (AssemblyProductAttribute), false);
            AssemblyProductAttribute assemblyProduct = attributes[0] as AssemblyProductAttribute;
            return assemblyProduct.Product;
        }

        public static string GetVersion(this Application value)
        {
            if (value == null)
                return null;

            object[] attributes = Assembly.GetCallingAssembly().GetCustomAttributes(typeof (AssemblyFileVersionAttribute), false);
            AssemblyFileVersionAttribute assemblyVersion = attributes[0] as AssemblyFileVersionAttribute;
            return assemblyVersion.Version;
        }
    }
}
