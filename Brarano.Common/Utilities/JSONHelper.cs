/*
 * Converts between objects and JSON text with DataContractJsonSerializer, always treating the
 * bytes as UTF-8. GetJSON writes one object. JSON writes a list as an array by serializing each
 * item on its own and joining the pieces. ParseFormByJson reads text back into a T. Errors from
 * the serializer reach the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.Serialization.Json;
using System.IO;

namespace Brarano.Common.Utilities
{
    public static class JSONHelper
    {

        /// <summary>
        /// 把数据对象转换JSON
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="obj">数据对象</param>
        /// <returns>Json字符串</returns>
        public static string GetJSON<T>(object obj)
        {
            string result = string.Empty;
            try
            {
                // The serializer is built for T, not for the runtime type of obj, so obj must be a
                // T or a type known to the contract for T.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                using (MemoryStream ms = new MemoryStream())
                {
                    serializer.WriteObject(ms, obj);
                    result = Encoding.UTF8.GetString(ms.ToArray());
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// 把对象序列化JSON ( [对象序列化,对象序列化]格式 )
        /// </summary>
        /// <param name="vals">泛型对象</param>
        /// <returns></returns>
        public static string JSON<T>(List<T> vals)
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                // Two items give [{...},{...}]; an empty list gives [].
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                sb.Append("[");
                // A null list throws when enumerated.
                foreach (T model in vals)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        serializer.WriteObject(ms, model);
                        // After the opening bracket the length is 1, so a comma is added only
                        // before the second and later items.
                        if (sb.Length > 1)
                            sb.Append(",");
                        sb.Append(Encoding.UTF8.GetString(ms.ToArray()));
                    }
                }
                sb.Append("]");
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return sb.ToString();
        }

        /// <summary>
        /// 把Json字符串封装成对象
        /// </summary>
        /// <typeparam name="T">类型</typeparam>
        /// <param name="jsonStr">json字符串</param>
        /// <returns>实体类对象</returns>
        public static T ParseFormByJson<T>(string jsonStr)
        {
            // For a reference type T, CreateInstance requires a public parameterless constructor
            // and throws otherwise.
            T obj = Activator.CreateInstance<T>();
            using (MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(jsonStr)))
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                // Invalid JSON, or text that does not fit the contract for T, makes ReadObject
                // throw.
                return (T)serializer.ReadObject(ms);
            }
        }

    }
}
