/*
 * Reads and writes registry data below a backslash-separated subkey path of a key the caller
 * supplies. The read methods open the subkey read-only and dispose it afterwards, and they return
 * a default or null when the subkey is absent. SetValue walks the path one level at a time and
 * creates any missing levels before it writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace LanmeNex.Core.Registry
{
    public static class RegisterHelper
    {
       
        public static object GetValue(RegistryKey key ,string strTree,string strName,object objDefaultValue)
        {          

            using (RegistryKey item = key.OpenSubKey(strTree, false))
            {
                if (item == null)
                    return objDefaultValue;
                // The default is also returned when the subkey exists but has no value with that
                // name.
                return item.GetValue(strName,objDefaultValue);
            
            }

        

        }          

        /// <summary>
        /// Returns the data of each value as a string, in GetValueNames order, not the value names;
        /// an empty subkey gives an empty array.
        /// </summary>
        public static string[] GetValues(RegistryKey key, string strTree)
        {
            using (RegistryKey item = key.OpenSubKey(strTree, false))
            {
                if (item == null)
                    return null;

                string[] strValues = item.GetValueNames();

                List<string> strList = new List<string>();

                foreach (string str in strValues)
                {
                    strList.Add(item.GetValue(str).ToString());
                }

                return strList.ToArray();

            }
        }


        public static string[] GetSubs(RegistryKey key, string strTree)
        {
            using (RegistryKey item = key.OpenSubKey(strTree, false))
            {
                if (item == null)
                    return null;                

                return item.GetSubKeyNames();

            }



        }


        public static void SetValue(RegistryKey key, string strTree, string strName, object objValue)
        {

            // For example, "A\\B" opens or creates A under key, then B under A, and the value is
            // set on B.
            string[] strTrees = strTree.Split('\\');
            RegistryKey keyRoot = key;

            foreach (string str in strTrees)
            {
                RegistryKey keyParent = key;
                RegistryKey keyTemp = key.OpenSubKey(str, true);
                if (keyTemp == null)
                {
                    // Creates the missing level, then opens it writable so the next level or
                    // SetValue can use it.
                    key.CreateSubKey(str).Close();
                    key = key.OpenSubKey(str, true);
                }

                else
                {
                    key = keyTemp; keyTemp = null;
                }

                // Each intermediate key is closed once its child is open; the caller's root key stays open.
                if (keyParent != keyRoot) keyParent.Close();
            }

            key.SetValue(strName, objValue);
            // Closes the last key opened; the caller's root key is not closed.
            key.Close();
        
        
        }

    }
}
