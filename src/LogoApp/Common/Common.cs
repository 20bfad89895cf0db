/*
 * Extension helpers: copying properties between objects by reflection, converting an icon to
 * Base64 text, and Assigned/NotAssigned checks. These checks treat null, DBNull, empty strings,
 * DateTime.MinValue and NaN as unset. Every converter here swallows exceptions and returns what it
 * has so far, or an empty or default value.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;

namespace AlvoDex.LogoApp.Common
{
    public static class Common
    {
        #region Fields
        #endregion

        #region Methods
        /// <summary>
        /// Mapping two objects if properies are not same, only common properies' values are transmitted
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TTarget"></typeparam>
        /// <param name="aTarget">Target Object</param>
        /// <returns></returns>
        public static TTarget MapTo<TSource, TTarget>(this TSource aSource, TTarget aTarget)
        {
            try
            {
                // Source properties come from the static type TSource, while target properties
                // come from the runtime type of aTarget; both lists include non-public properties.
                var sourceProps = typeof(TSource).GetProperties(
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(aProp => aProp.CanRead)
                        .Select(aProp => new { aProp.Name, PropType = Nullable.GetUnderlyingType(aProp.PropertyType) ?? aProp.PropertyType }).ToList();
                var targetProps = aTarget.GetType().
                    GetProperties(
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .Where(aProp => aProp.CanWrite)
                        .Select(aProp => new { aProp.Name, PropType = Nullable.GetUnderlyingType(aProp.PropertyType) ?? aProp.PropertyType })
                         .ToList();
                // Anonymous-type equality compares both Name and PropType. A property is therefore
                // copied only when the names match and the types match after Nullable is
                // unwrapped: int? Age on the source meets int Age on the target, but a long Age
                // does not.
                var common = sourceProps
                            .Intersect(targetProps)
                            .ToList();

                // If one copy throws, the loop stops, and the target is returned with only the
                // earlier properties set.
                foreach (var aProp in common)
                {
                    object val = aSource.GetType().GetProperty(aProp.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(aSource, null);
                    var prop = aTarget.GetType().GetProperty(aProp.Name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    prop.SetValue(aTarget, val, null);
                }
            }
            catch (Exception ex)
            {
            }
            return aTarget;
        }

        /// <summary>
        /// Mapping two objects if properies are not same, only common properies' values are transmitted. Target object will be created dynamically
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TTarget"></typeparam>
        /// <returns></returns>
        public static TTarget CreateMapped<TSource, TTarget>(this TSource aSource)
            where TTarget : new()
        {
            try
            {

                var targetObj = new TTarget();
                // MapTo swallows its own errors, so default(TTarget) is returned here only when
                // the constructor throws.
                return aSource.MapTo<TSource, TTarget>(targetObj);
            }
            catch (Exception ex)
            {
            }
            return default(TTarget);
        }

        public static string LoadImage(Icon icon)
        {
            // If saving the icon fails, IconToBytes yields null and ToBase64String throws on it,
            // so the caller gets an empty string.
            return ImageToBase64(IconToBytes(icon));
        }

        public static string ImageToBase64(byte[] imageBytes)
        {
            string imageBase64String = string.Empty;
            try
            {
                imageBase64String = System.Convert.ToBase64String(imageBytes);
            }
            catch (Exception ex)
            {
            }
            return imageBase64String;
        }

        public static byte[] IconToBytes(Icon icon)
        {
            byte[] byteArray = null;
            try
            {
                using (MemoryStream mss = new MemoryStream())
                {
                    icon.Save(mss);
                    byteArray = mss.ToArray();
                }
            }
            catch (Exception ex)
            {
            }
            return byteArray;
        }


        public static bool Assigned(this string source)
        {
            return !String.IsNullOrEmpty(source);
        }

        public static bool Assigned(this DateTime source)
        {
            // Only DateTime.MinValue counts as unset; any later date, however early, is assigned.
            return source > DateTime.MinValue;
        }

        public static bool Assigned(this double source)
        {
            // NaN is the only unset double; zero and the infinities count as assigned.
            return !double.IsNaN(source);
        }

        public static bool Assigned(this object source)
        {
            // Boxed dates, strings and doubles are routed to their typed checks. Anything else,
            // such as a boxed int 0, is assigned unless it is null or DBNull.
            if (source is DateTime)
                return Assigned(Convert.ToDateTime(source));
            else if (source is string)
                return Assigned(Convert.ToString(source));
            else if (source is double)
                return Assigned(Convert.ToDouble(source));
            return (source != null && source != DBNull.Value);
        }

        public static bool NotAssigned(this object source)
        {
            // Overload resolution picks Assigned(object) here, which still dispatches on the
            // runtime type.
            return !Assigned(source);
        }
        public static bool NotAssigned(this string source)
        {
            return !Assigned(source);
        }

        public static bool NotAssigned(this DateTime source)
        {
            return !Assigned(source);
        }

        public static bool NotAssigned(this double source)
        {
            return !Assigned(source);
        }
        #endregion

    }
}
