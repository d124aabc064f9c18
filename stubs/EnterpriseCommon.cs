// Stand-in for the product's common library (Enterprise.Common): argument guards, its
// contract exception, stream helpers and the caller's login.
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Enterprise.Common
{
    public static class Guard
    {
        public static void CheckNotNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }
    }

    public static class AdvancedGuard
    {
        /// <summary>Throws for the first property of the anonymous object that is null.</summary>
        public static void CheckValuesNotNull<T>(T values)
        {
            var nullProperty = typeof(T).GetProperties().FirstOrDefault(property => property.GetValue(values) == null);
            if (nullProperty != null)
                throw new ArgumentNullException(nullProperty.Name);
        }
    }

    public class ContractViolationException : Exception
    {
        public ContractViolationException(string message) : base(message)
        {
        }
    }

    public static class StreamExtensions
    {
        public static void SetStreamToProcessingSuitableState(this Stream stream)
        {
            stream.Seek(0, SeekOrigin.Begin);
        }

        public static byte[] ReadBlock(this Stream stream, int count)
        {
            var block = new byte[count];
            stream.ReadExactly(block);
            return block;
        }
    }

    /// <summary>Stands in for the WCF caller's security context.</summary>
    public static class UserLoginExtractor
    {
        public static string GetWcfUserLogin()
        {
            var name = Thread.CurrentPrincipal?.Identity?.Name;
            return string.IsNullOrEmpty(name) ? Environment.UserName : name;
        }
    }
}
