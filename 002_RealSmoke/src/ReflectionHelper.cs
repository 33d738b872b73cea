#nullable enable
using System;
using System.Reflection;
using Vintagestory.API.Common;

namespace RealSmoke
{
    /// <summary>
    /// Finds the members that emitter JSON names (isSmoking, temperatureFunction and the extinguish
    /// functions) on the object the emitter binds to.
    /// </summary>
    public static class ReflectionHelper
    {
        // Each type up the hierarchy is searched on its own, so private members of base types are
        // found as well.
        private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        /// <summary>
        /// Reads a bool property, field or parameterless method of the target, or, for a block
        /// entity without one, of the first of its behaviors that has it. Null when none has.
        /// </summary>
        public static Func<bool>? CreateBoolGetter(object target, string memberName)
        {
            var reader = CreateReader(target, memberName, type => type == typeof(bool));
            if (reader is null) return null;

            return () => (bool)reader()!;
        }

        /// <summary>
        /// Same search as CreateBoolGetter for any numeric member; the value is converted to float.
        /// </summary>
        public static Func<float>? CreateFloatGetter(object target, string memberName)
        {
            var reader = CreateReader(target, memberName, IsNumeric);
            if (reader is null) return null;

            return () => Convert.ToSingle(reader());
        }

        /// <summary>
        /// An instance method of the target's own type taking exactly these parameter types, or
        /// null. Behaviors are not searched here: the caller invokes the result on the target
        /// itself, and a behavior's method cannot be invoked on the block entity holding it.
        /// </summary>
        public static MethodInfo? GetMethod(object target, string name, params Type[] paramTypes)
        {
            for (Type? type = target.GetType(); type is not null; type = type.BaseType)
            {
                var method = type.GetMethod(name, MemberFlags, null, paramTypes ?? Type.EmptyTypes, null);
                if (method is not null) return method;
            }

            return null;
        }

        private static Func<object?>? CreateReader(object target, string memberName, Func<Type, bool> typeMatches)
        {
            var reader = CreateOwnReader(target, memberName, typeMatches);
            if (reader is not null || target is not BlockEntity blockEntity || blockEntity.Behaviors is null) return reader;

            foreach (var behavior in blockEntity.Behaviors)
            {
                // The reader is bound to the behavior that has the member, not to its block entity.
                reader = CreateOwnReader(behavior, memberName, typeMatches);
                if (reader is not null) return reader;
            }

            return null;
        }

        private static Func<object?>? CreateOwnReader(object owner, string memberName, Func<Type, bool> typeMatches)
        {
            for (Type? type = owner.GetType(); type is not null; type = type.BaseType)
            {
                foreach (var property in type.GetProperties(MemberFlags))
                {
                    // Indexers are skipped, since they cannot be read without arguments.
                    if (property.Name == memberName && property.CanRead && property.GetIndexParameters().Length == 0 && typeMatches(property.PropertyType))
                    {
                        return () => property.GetValue(owner);
                    }
                }

                var field = type.GetField(memberName, MemberFlags);
                if (field is not null && typeMatches(field.FieldType))
                {
                    return () => field.GetValue(owner);
                }

                var method = type.GetMethod(memberName, MemberFlags, null, Type.EmptyTypes, null);
                if (method is not null && typeMatches(method.ReturnType))
                {
                    return () => method.Invoke(owner, null);
                }
            }

            return null;
        }

        private static bool IsNumeric(Type type)
        {
            if (type.IsEnum) return false;

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
