// Stand-in for the package PommaLabs.Thrower, which no registry here serves: only the two members
// that the library calls. It is compiled into the library.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace PommaLabs.Thrower
{
    internal static class Raise
    {
        public static class ArgumentException
        {
            /// <summary>
            ///     Throws an ArgumentException when the argument is null or when its properties fail
            ///     their System.ComponentModel.DataAnnotations validation.
            /// </summary>
            public static void IfIsNotValid<TArg>(TArg argument, string argumentName, string message)
            {
                if (argument == null)
                {
                    throw new System.ArgumentException(message, argumentName);
                }

                var errors = new List<ValidationResult>();
                if (!Validator.TryValidateObject(argument, new ValidationContext(argument), errors, true))
                {
                    throw new System.ArgumentException($"{message}: {string.Join(" ", errors.Select(e => e.ErrorMessage))}", argumentName);
                }
            }
        }
    }
}

namespace PommaLabs.Thrower.Reflection.FastMember
{
    internal static class ObjectAccessor
    {
        /// <summary>
        ///     The public properties of the object, by name.
        /// </summary>
        public static IDictionary<string, object> Create(object target)
        {
            return target.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(target, null));
        }
    }
}
