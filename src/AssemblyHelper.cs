/*
 * Creates objects and looks up types by name, reusing an assembly already loaded in the current
 * AppDomain that defines the type and otherwise loading a DLL file. Before loading, LoadAssembly
 * may copy a newer DLL from the folder named by the PUBLICCLASSFOLDER setting into the folder that
 * FileFuns.GetAssemblyFolder gives. Failures are logged through SonicLog and reported as null.
 */
using System;
using System.IO;
using System.Reflection;

using LorveRel.Security;

namespace LorveRel
{
    public sealed class AssemblyHelper
    {

        /// <summary>
        /// Expects "Lib:Full.Type.Name" split on ':'; e.g. "Plugins:Plugins.Reader" loads
        /// Plugins.Dll and creates Plugins.Reader. Any other number of parts returns null.
        /// </summary>
        public static object CreateInstance(string pcAssemblyClassName)
        {
            object result = null;
            Array args = UtilStr.StrToArrayEx(pcAssemblyClassName, ":");
            if (args  != null && args.Length == 2)
            {
                string lib = args.GetValue(0).ToString() + ".Dll";
                result = CreateInstance(args.GetValue(1).ToString(), lib);
            }

            return result;
        }
        public static object CreateInstance(string pcTypeName, string pcLib)
        {
            object result = null;
            // An empty type name returns null without touching any assembly.
            if (pcTypeName != "")
            {
                try
                {
                    Assembly assembly = GetLoadedAssembly(pcTypeName);
                    if (assembly == null)
                    {
                        assembly = LoadAssembly(pcLib);
                    }
                    if (assembly != null)
                    {
                        // Assembly.CreateInstance returns null when the assembly does not define
                        // the type.
                        result = assembly.CreateInstance(pcTypeName);
                    }
                }
                catch (System.Exception e)
                {
                    SonicLog.LogException(e);
                }
            }
            return result;
        }

        public static Type GetType(string pcTypeName, string pcLib)
        {
            Type result = null;
            Assembly assembly = GetAssembly(pcTypeName, pcLib);
            if (assembly != null)
            {
                // Both sides are normalized by UtilStr.UAndT, so the match follows that function
                // rather than exact names; the first matching type wins.
                pcTypeName = UtilStr.UAndT(pcTypeName);
                foreach (Type tp in assembly.GetTypes())
                {
                    if (UtilStr.UAndT(tp.FullName) == pcTypeName)
                    {
                        result = tp;
                        break;
                    }

                }
            }


            return result;
        }

        public static Assembly GetAssembly(string pcTypeName, string pcLib)
        {
            Assembly result = null;
            try
            {
                result = GetLoadedAssembly(pcTypeName);
                if (result == null)
                {
                    result = LoadAssembly(pcLib);
                }
            }
            catch (System.Exception e)
            {
                SonicLog.LogException(e);
            }

            return result;
        }
        public static Assembly GetLoadedAssembly( string pcTypeName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // Assembly.GetType needs the namespace-qualified name and returns null when
                // absent, so the first assembly defining the type is used.
                if (assembly.GetType(pcTypeName) != null)
                {

                    return assembly;
                }
            }
            return null;
        }

        public static Assembly LoadAssembly(string pcLib)
        {
            Assembly result = null;
            string lcSourceFile = FileFuns.GetFullPathFileName(pcLib);
            // An empty result from GetFullPathFileName is treated as there being no local copy.
            string lcPublicClassFolder = AppConfig.DefConfig.ReadString("PUBLICCLASSFOLDER");
            if (lcPublicClassFolder != "")
            {
                // The folder and file name are joined directly, so the setting must end with a
                // path separator.
                string lcFileName = lcPublicClassFolder + pcLib;
                if (System.IO.File.Exists(lcFileName))
                {
                    // The shared file is copied over the local one when there is no local copy or
                    // its UTC write time is later, and the local path is then resolved again.
                    if (lcSourceFile == "" || File.GetLastWriteTimeUtc(lcFileName).CompareTo(File.GetLastWriteTimeUtc(lcSourceFile)) > 0) // 有新版
                    {
                        string lcPath = FileFuns.GetFolder(FileFuns.GetAssemblyFolder(), false);
                        string lcPluginFile = lcPath + pcLib;
                        System.IO.File.Copy(lcFileName, lcPluginFile, true);
                        lcSourceFile = FileFuns.GetFullPathFileName(pcLib);
                    }
                }

            }
            if (lcSourceFile != "")
            {
                try
                {
                    result = Assembly.LoadFrom(lcSourceFile);
                }
                catch (System.Exception e)
                {
                    // A load failure is logged and null is returned.
                    SonicLog.LogException(e);
                }
            }
            return result;
        }

    } // AssemblyHelper
}
