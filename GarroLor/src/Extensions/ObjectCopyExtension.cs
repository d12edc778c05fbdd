/*
 * Copies each public property value of parent onto self's property with the same name and exactly
 * the same type. Other properties are skipped.
 */
using System.Reflection;

namespace GarroLor.Extensions
{
    public static class ObjectCopyExtension
    {
        public static void CopyPropertiesFrom(this object self, object parent)
        {
            var fromProperties = parent.GetType().GetProperties();
            var toProperties = self.GetType().GetProperties();

            foreach (var fromProperty in fromProperties)
            {
                foreach (var toProperty in toProperties)
                {
                    if (fromProperty.Name == toProperty.Name && fromProperty.PropertyType == toProperty.PropertyType)
                    {
                        // Reference-type values end up shared by both objects. A target property
                        // without a setter makes SetValue throw.
                        toProperty.SetValue(self, fromProperty.GetValue(parent));
                        break;
                    }
                }
            }
        }
    }
}
