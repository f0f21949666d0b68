/*
 * Converts loosely typed values, such as DataRow cells, to a requested type. The non-generic
 * Convert turns null, DBNull and the text or numbers used for flags into usable values, then calls
 * System.Convert.ChangeType for the target type, or for a Nullable target its underlying type. The
 * generic Convert<T> passes that boxed result or null through a dynamic explicit cast, so it comes
 * back typed as T.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Runtime.CompilerServices;
using System.Text;
using System.ComponentModel;

namespace PAY.Client.Utils
{
    public class Converter
    {
        /// <summary>
        /// Example: Convert&lt;int?&gt;(DBNull.Value) gets null from Convert(value, typeof(int?)),
        /// and the cast turns that into an empty int?; Convert&lt;int&gt;("False") gets a boxed 0
        /// and unboxes it.
        /// </summary>
        public static T Convert<T>(object value)
        {
            Type originalType = typeof(T);
            // The runtime binder call site performs the C# explicit conversion from object to T,
            // as a cast in dynamic code would.
            var converter = CallSite<Func<CallSite, object, T>>.Create(Binder.Convert(CSharpBinderFlags.ConvertExplicit, originalType, typeof(Converter)));

            return converter.Target(converter, Convert(value, originalType));
        }

        /// <summary>
        /// For nullable targets, null or DBNull give null. For non-nullable value types, they give
        /// the type's default value (0, false...).
        /// </summary>
        public static object Convert(object value, Type type)
        {
            // Nullable targets convert to their underlying type, because ChangeType cannot target
            // a Nullable type directly.
            if (IsNullableType(type))
            {
                if (value == null || value == System.Convert.DBNull)
                {
                    return null;
                }
                else
                {
                    // Integer and decimal targets map only the exact strings "True" and "False" to
                    // 1 and 0. Bool targets map "1", "0" and boxed Int32 1 or 0 to true and false.
                    // Any other value reaches ChangeType unchanged.
                    if (type.Equals(typeof(int?)) || type.Equals(typeof(short?)) || type.Equals(typeof(long?)) || type.Equals(typeof(decimal?)))
                    {
                        if (value.Equals("True"))
                        {
                            value = 1;
                        }
                        else if (value.Equals("False"))
                        {
                            value = 0;
                        }
                    }
                    else if (type.Equals(typeof(bool?)))
                    {
                        if (value.Equals("1") || value.Equals(1))
                        {
                            value = true;
                        }
                        else if (value.Equals("0") || value.Equals(0))
                        {
                            value = false;
                        }
                    }

                    NullableConverter nullableConverter = new NullableConverter(type);
                    return System.Convert.ChangeType(value, nullableConverter.UnderlyingType);
                }
            }
            else
            {
                if (value == null || value == System.Convert.DBNull)
                {
                    // Example: int gives 0 from Activator.CreateInstance, and string gives null.
                    return type.IsValueType ? Activator.CreateInstance(type) : null;
                }
                else
                {
                    if (type.Equals(typeof(int)) || type.Equals(typeof(short)) || type.Equals(typeof(long)) || type.Equals(typeof(decimal)))
                    {
                        if (value.Equals("True"))
                        {
                            value = 1;
                        }
                        else if (value.Equals("False"))
                        {
                            value = 0;
                        }
                    }
                    else if (type.Equals(typeof(bool)))
                    {
                        if (value.Equals("1") || value.Equals(1))
                        {
                            value = true;
                        }
                        else if (value.Equals("0") || value.Equals(0))
                        {
                            value = false;
                        }
                    }

                    return System.Convert.ChangeType(value, type);
                }
            }

        }

        /// <summary>
        /// This is true only for a closed Nullable&lt;T&gt; such as int?, so string and other
        /// reference types take the non-nullable branch.
        /// </summary>
        private static bool IsNullableType(Type theType) { return (theType.IsGenericType && theType.GetGenericTypeDefinition().Equals(typeof(Nullable<>))); }

    }
}
