/*
 * Each public method loads an API assembly file stored next to the running module, finds a static
 * method on a named type, binds it to a matching private delegate and calls it with the caller's
 * argument. Every call reloads the assembly and rebinds the delegate, so the static fields only
 * keep the most recently bound delegate.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace BRISATIX.ECAD.DAL
{
    class BrisatixEcadApiDelegator
    {

        /// <summary>
        /// Each delegate signature must match its target static method exactly, or
        /// Delegate.CreateDelegate throws instead of binding.
        /// </summary>
        private delegate List<string> GetCatalogFolders(string path);
        private static GetCatalogFolders getCatalogs = null;

        private delegate string GetPwFile(string workingPath);
        private static GetPwFile getPwFile = null;

        private delegate bool IsCCEnabled();
        private static IsCCEnabled isComponentsCenterEnabled = null;

        public static List<string> GetPWCatalogFolders(string cPath)
        {
            // The folder comes from the first module's full path, which is absolute, so
            // Assembly.LoadFile accepts it; the API file must be deployed in that same folder.
            var assembly = Assembly.LoadFile(Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName).FullName, "BRISATIX.ECAD.API.dll"));
            // If the type name is absent, GetType returns null and the CreateDelegate call below
            // throws.
            Type catalog = assembly.GetType("BRISATIX.ECAD.API.ProjectWise.Utility");
            BrisatixEcadApiDelegator.getCatalogs = (BrisatixEcadApiDelegator.GetCatalogFolders)Delegate.CreateDelegate(typeof(BrisatixEcadApiDelegator.GetCatalogFolders), catalog, "GetCatalogFolders");
            return BrisatixEcadApiDelegator.getCatalogs(cPath);
        }

        public static string GetPWFile(string cPath)
        {
            var assembly = Assembly.LoadFile(Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName).FullName, "BRISATIX.ECAD.API.dll"));
            Type catalog = assembly.GetType("BRISATIX.ECAD.API.ProjectWise.Utility");
            BrisatixEcadApiDelegator.getPwFile = (BrisatixEcadApiDelegator.GetPwFile)Delegate.CreateDelegate(typeof(BrisatixEcadApiDelegator.GetPwFile), catalog, "GetPwFile");
            return BrisatixEcadApiDelegator.getPwFile(cPath);
        }

        public static bool IsCCEnabledDAL()
        {
            var assembly = Assembly.LoadFile(Path.Combine(Directory.GetParent(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName).FullName, "BRISATIX.ECAD.API.dll"));
            Type sysSet = assembly.GetType("BRISATIX.ECAD.API.SystemSettings");
            // The delegate takes no parameters, so the target must be a parameterless static
            // method returning bool.
            BrisatixEcadApiDelegator.isComponentsCenterEnabled = (BrisatixEcadApiDelegator.IsCCEnabled)Delegate.CreateDelegate(typeof(BrisatixEcadApiDelegator.IsCCEnabled), sysSet, "IsCCEnabled");
            return BrisatixEcadApiDelegator.isComponentsCenterEnabled();
        }

    }
}
