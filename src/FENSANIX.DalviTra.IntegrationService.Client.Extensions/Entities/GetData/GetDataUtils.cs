/*
 * Reads a class or interface type by reflection and returns the names of its public properties as
 * a list, one name per property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace FENSANIX.DalviTra.IntegrationService.Client.Extensions.Entities.GetData
{
    public static class GetDataUtils
    {
        public static IList<string> GetAttributes<T>() where T : class
        {
            return typeof (T).GetProperties().Select(delegate(PropertyInfo propertyInfo) { return propertyInfo.Name; }).ToList(); 
        }
    }
}
