using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Text;
using LorbeDex;

namespace EvnoBex
{
    /// <summary>
    /// Language loader of the text tables. The culture comes from the registry value
    /// MU.REG_CULTURE_INFO and its texts from the file "culture.ini" in the working directory, one
    /// section per table (the class name) and one key per field (the field name). A missing
    /// setting, file or entry leaves the field's English text.
    /// </summary>
    public class Days
    {
        private const int MaxTextLength = 1024;

        private delegate IntPtr AddressOfItem(ref string item);
        private delegate void AddressesOfFields(IntPtr[] addresses);

        private static readonly AddressOfItem s_AddressOfItem = MakeAddressOfItem();
        private static readonly Dictionary<Type, Dictionary<IntPtr, FieldInfo>> s_TableFields = new Dictionary<Type, Dictionary<IntPtr, FieldInfo>>();
        private static readonly object s_Lock = new object();

        /// <summary>
        /// Replaces the text of the table field passed by ref with the configured language's text.
        /// The field is told by the address of its static storage, which does not move, not by its
        /// text: two fields with the same English text are two keys. The caller's frame (kept by
        /// NoInlining on GetLangValues) names the table; a table whose GetLangValues was inlined
        /// all the same is found among the other types of this assembly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void GetItem(ref string item)
        {
            string languageFile = GetLanguageFile();
            if (languageFile == null)
            {
                return;
            }
            IntPtr address = s_AddressOfItem(ref item);
            Type table = new StackFrame(1, false).GetMethod().DeclaringType;
            FieldInfo field = FindField(table, address);
            if (field == null)
            {
                foreach (Type type in typeof(Days).Assembly.GetTypes())
                {
                    if (type != table && (field = FindField(type, address)) != null)
                    {
                        break;
                    }
                }
            }
            if (field == null)
            {
                return;
            }
            StringBuilder text = new StringBuilder(MaxTextLength);
            MU.GetPrivateProfileString(field.DeclaringType.Name, field.Name, item, text, text.Capacity, languageFile);
            item = text.ToString();
        }

        /// <summary>
        /// The language file of the culture set in the registry, or null without a setting or file.
        /// </summary>
        private static string GetLanguageFile()
        {
            object culture;
            if (!MU.GetValueFromMateRegistery(MU.REG_CULTURE_INFO, out culture) || culture.ToString().Length == 0)
            {
                return null;
            }
            string languageFile = Path.Combine(MU.GetWorkingDirectory() ?? string.Empty, culture + ".ini");
            return File.Exists(languageFile) ? Path.GetFullPath(languageFile) : null;
        }

        private static FieldInfo FindField(Type table, IntPtr address)
        {
            if (table == null || table.IsGenericTypeDefinition)
            {
                return null;
            }
            Dictionary<IntPtr, FieldInfo> fields;
            lock (s_Lock)
            {
                if (!s_TableFields.TryGetValue(table, out fields))
                {
                    fields = GetFieldAddresses(table);
                    s_TableFields.Add(table, fields);
                }
            }
            FieldInfo field;
            fields.TryGetValue(address, out field);
            return field;
        }

        /// <summary>
        /// Addresses of the table's static string fields, read with ldsflda by a method made for it.
        /// </summary>
        private static Dictionary<IntPtr, FieldInfo> GetFieldAddresses(Type table)
        {
            List<FieldInfo> strings = new List<FieldInfo>();
            foreach (FieldInfo field in table.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.FieldType == typeof(string) && !field.IsLiteral)
                {
                    strings.Add(field);
                }
            }
            Dictionary<IntPtr, FieldInfo> fields = new Dictionary<IntPtr, FieldInfo>();
            if (strings.Count == 0)
            {
                return fields;
            }
            DynamicMethod method = new DynamicMethod("AddressesOfFields", typeof(void), new Type[] { typeof(IntPtr[]) }, typeof(Days).Module, true);
            ILGenerator il = method.GetILGenerator();
            for (int i = 0; i < strings.Count; i++)
            {
                il.Emit(OpCodes.Ldarg_0);
                il.Emit(OpCodes.Ldc_I4, i);
                il.Emit(OpCodes.Ldsflda, strings[i]);
                il.Emit(OpCodes.Conv_U);
                il.Emit(OpCodes.Stelem_I);
            }
            il.Emit(OpCodes.Ret);
            IntPtr[] addresses = new IntPtr[strings.Count];
            ((AddressesOfFields)method.CreateDelegate(typeof(AddressesOfFields)))(addresses);
            for (int i = 0; i < strings.Count; i++)
            {
                fields[addresses[i]] = strings[i];
            }
            return fields;
        }

        private static AddressOfItem MakeAddressOfItem()
        {
            DynamicMethod method = new DynamicMethod("AddressOfItem", typeof(IntPtr), new Type[] { typeof(string).MakeByRefType() }, typeof(Days).Module, true);
            ILGenerator il = method.GetILGenerator();
            il.Emit(OpCodes.Ldarg_0);
            il.Emit(OpCodes.Conv_U);
            il.Emit(OpCodes.Ret);
            return (AddressOfItem)method.CreateDelegate(typeof(AddressOfItem));
        }
    }
}
