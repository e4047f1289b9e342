/*
 * Builds config objects of type T from static JSON tables through reflection. The table name is
 * T's name minus its last two characters, so BoatVo reads table Boat. GetNew(id) reads the row
 * from a per-type cached table and copies each JSON key into the public field of that name,
 * ignoring case. ParseJsonValue converts each value by the field's type and recurses into arrays,
 * dictionaries and nested entities. The list property builds every row once; after that,
 * GetNew(id) returns those cached objects.
 */
using System.Collections.Generic;
using System;
using System.Reflection;
using LitJson;

namespace libs.core
{
    public class BaseEntity<T> where T : class
    {
        static Dictionary<int, JsonData> _dict = null;

        public static T GetNew(int id)
        {
            // Static fields exist separately for each T, so each table is loaded once per entity
            // type.
            if (_dict == null)
                _dict = StaticData.Load(typeof(T).Name.Substring(0, typeof(T).Name.Length - 2));
            // Once list is built, rows come from it and repeated calls return the same object;
            // before that, each call builds a new one.
            if(_list != null)
            {
                if (_list.ContainsKey(id))
                    return _list[id];
            }
            if (_dict.ContainsKey(id))
                return GetNew(_dict[id]);
            // An id missing from the table gives null.
            return null;
        }

        public static T GetNew(JsonData data)
        {
            T obj = System.Activator.CreateInstance<T>();
            // Only keys present in the row are set; fields without a key keep their defaults.
            ICollection<string> keys = data.Inst_Object.Keys;
            foreach (string key in keys)
            {
                // The lookup ignores case, so key "ItemId1" fills field itemId1.
                FieldInfo pi = obj.GetType().GetField(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (pi == null)
                {
                    UnityEngine.Debug.LogWarning(string.Format("Object \"{0}\" hasnot field \"{1}\".", obj, key));
                    continue;
                }
                pi.SetValue(obj, ParseJsonValue(pi.FieldType, data[key]));
            }
            return obj;
        }

        static Dictionary<int, T> _list;

        public static Dictionary<int, T> list
        {
            get
            {
                if (_list != null)
                    return _list;
                // _list is assigned before it is filled, so the GetNew(id) calls in the loop see
                // it empty and fall through to the table.
                _list = new Dictionary<int, T>();
                string[] all_id = StaticData.LoadIds(typeof(T).Name.Substring(0, typeof(T).Name.Length - 2));
                for (int i = 0; i < all_id.Length; i++)
                {
                    // Empty id strings are skipped instead of being passed to int.Parse.
                    if (all_id[i].Equals(string.Empty))
                        continue;
                    int id = int.Parse(all_id[i]);
                    // A duplicate id makes Add throw an ArgumentException.
                    _list.Add(id, GetNew(id));
                }
                return _list;
            }
        }

        /// <summary>
        /// Strings come through ToString, arrays element by element, and objects as JsonData, a
        /// Dictionary or a nested entity. Everything else goes through the field type's static
        /// Parse(string).
        /// </summary>
        protected static object ParseJsonValue(Type type, JsonData data)
        {
            if (type == typeof(string))
            {
                // A non-string value is still converted, so the number 5 becomes "5".
                if (!data.IsString)
                    UnityEngine.Debug.LogWarning(string.Format("JsonData type \"{0}\" is not string.", type));
                return data.ToString();
            }
            if (data.IsArray)
            {
                if (!type.IsArray)
                {
                    UnityEngine.Debug.LogWarning(string.Format("Field type \"{0}\" is not Array.", type));
                    return null;
                }
                // Creates the array from its length; for example, an int[] field with 3 elements
                // gets new int[3].
                object arr = Activator.CreateInstance(type, data.Count);
                for (int i = 0, n = data.Count; i < n; i++)
                {
                    object val = ParseJsonValue(type.GetElementType(), data[i]);
                    // Array.SetValue(object, int) is invoked by reflection to store each converted
                    // element.
                    type.GetMethod("SetValue", new Type[] { typeof(object), typeof(int) }).Invoke(arr, new object[] { val, i });
                }
                return arr;
            }
            if (data.IsObject)
            {
                if (type == typeof(JsonData))
                {
                    return data;
                }

                // Matches Dictionary<K,V> exactly, not types derived from it.
                if (type.GetGenericArguments().Length == 2 && type == typeof(Dictionary<,>).MakeGenericType(type.GetGenericArguments()))
                {
                    Type key_type = type.GetGenericArguments()[0];
                    Type value_type = type.GetGenericArguments()[1];

                    // Keys go through K's static Parse(string), such as int.Parse for
                    // Dictionary<int,string>. string has no Parse, so parse is null and the key is
                    // used as is.
                    MethodInfo parse = key_type.GetMethod("Parse",
                        BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                        null, new Type[] { typeof(string) }, null);

                    object dict = Activator.CreateInstance(type);
                    ICollection<string> keys = data.Inst_Object.Keys;
                    foreach (string key in keys)
                    {
                        object[] args = {
						                (parse == null) ? key : parse.Invoke(key_type, new object[] { key }),
						                ParseJsonValue(value_type, data[key])
					                };
                        type.InvokeMember("Add",
                            BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod,
                            null, dict, args);
                    }
                    return dict;
                }
                else if (type.BaseType == typeof(BaseEntity<>).MakeGenericType(type))
                {
                    return type.BaseType.InvokeMember("GetNew",
                            BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                            null, null, new object[] { data });
                }
                else
                {
                    UnityEngine.Debug.LogWarning(string.Format("Cant handler type \"{0}\"", type));
                    return null;
                }
            }
            // Remaining scalars go through the field type's static Parse, so "12" becomes int 12.
            // A type without Parse makes InvokeMember throw.
            return type.InvokeMember("Parse",
                                BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
                                null, type, new object[] { data.ToString() });
        }
    }
}
