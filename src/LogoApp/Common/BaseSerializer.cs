/*
 * Gives a class a Serialize method that writes the object to JSON through JsonSerializer<T>,
 * returning an empty string on failure.
 */
using Newtonsoft.Json;
using System;

namespace AlvoDex.LogoApp.Common
{
    [System.Runtime.InteropServices.ClassInterface(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class BaseSerializer<T> 
    {
        public string Serialize()
        {
            try
            {
                // This works only when the instance is a T, as in class X : BaseSerializer<X>.
                return JsonSerializer<T>.Serialize((T)(object)this);
            }
            catch (Exception ex)
            {

            }
            return string.Empty;
        }
    }
}
