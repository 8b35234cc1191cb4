/*
 * Turns type names received in messages into Type objects and decides which types may be used.
 * TryGetType caches successful lookups by the exact input string. On a miss it tries an
 * assembly-qualified load, then a search by full name in the assembly of DefaultResponse, then in
 * the other loaded non-dynamic assemblies. Failed lookups are logged and not cached, so they are
 * tried again on the next call. IsAllowedType is a separate check that admits a type by namespace
 * prefix, by being a value type, array or string, or by deriving from Exception or implementing
 * IEnumerable.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Communication.PipeRpc.Messaging;

namespace Dalrotia.Spotlight.Common.Communication.Common
{
    public static class TypeResolver
    {
        private static readonly string[] AllowedNamespaces = {"Dalrotia."};

        /// <summary>
        /// Matched with IsAssignableFrom, so any subclass of Exception and any collection, such as
        /// List&lt;string&gt;, passes.
        /// </summary>
        private static readonly Type[] AllowedBaseTypes = {
            typeof (Exception),
            typeof(System.Collections.IEnumerable)        
        };

        /// <summary>
        /// Keyed by the caller's original string, so "Ns.Type" and "Ns.Type, Asm" are cached as
        /// separate entries.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Type> Types = new ConcurrentDictionary<string, Type>();
        private static readonly Serilog.ILogger Logger = LoggerFactory.GetLogger<MessageEnvelope>(Component.Communication);
        private static readonly Lazy<Assembly> DefaultInterfaceAssembly = new Lazy<Assembly>(() => typeof(DefaultResponse).Assembly);

        public static Maybe<Type> TryGetType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return Maybe.None;
            }

            if (Types.TryGetValue(typeName, out var type))
            {
                return type;
            }

            // Tried in order. For example, "System.Int32, mscorlib" contains a comma and is
            // handled by the first step, while "Ns.Type" has no comma and goes straight to the
            // full-name search.
            var result = new[]
            {
                (Func<Maybe<Type>>) (() => TryGetTypeFromAssemblyQualifiedName(typeName)),
                () => TryGetTypeFromFullName(typeName)
            }.FirstSomeOrNone();

            result.Match(
                resultType =>
                {
                    Types[typeName] = resultType;
                },
                () =>
                {
                    Logger.Error("Failed to resolve {Type}", typeName);
                });

            return result;
        }

        public static bool IsAllowedType(Type type)
        {
            // For example, int passes as a value type. A class outside the allowed namespace
            // passes only if it derives from Exception or implements IEnumerable.
            return IsAllowedNamespace(type) || IsSimpleType(type) || IsOfAllowedBaseType(type);
        }

        private static bool IsSimpleType(Type type)
        {
            return type.IsValueType || type.IsArray || type == typeof(string);
        }

        private static bool IsAllowedNamespace(Type type)
        {
            // This is a plain prefix test, so a namespace such as "Dalrotia.Other" also passes.
            return !string.IsNullOrEmpty(type?.Namespace) &&
                   AllowedNamespaces.Any(@namespace => type.Namespace.StartsWith(@namespace));
        }

        private static bool IsOfAllowedBaseType(Type type)
        {
            return AllowedBaseTypes.Any(t => t.IsAssignableFrom(type));
        }

        private static Maybe<Type> TryGetTypeFromAssemblyQualifiedName(string typeName)
        {
            // Without a comma the name has no assembly part, so this step is skipped and the
            // full-name search takes over.
            if (typeName.IndexOf(',') < 0)
            {
                return Maybe.None;
            }

            try
            {
                Logger.Verbose("Trying to resolve {Type} by assembly qualified name...", typeName);
                return Type.GetType(typeName);
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to resolve type by assembly qualified name");
                return Maybe.None;
            }
        }

        private static Maybe<Type> TryGetTypeFromFullName(string typeName)
        {
            // A name without a dot has no namespace part and is not searched at all.
            if (typeName.IndexOf('.') < 0)
            {
                return Maybe.None;
            }

            try
            {
                Logger.Verbose("Trying to resolve {Type} by full name from default assembly...", typeName);

                var defaultAsm = DefaultInterfaceAssembly.Value;
                var result = defaultAsm.GetType(typeName);

                Logger.Verbose("Trying to resolve {Type} by full name from other assemblies...", typeName);

                // Other assemblies are searched only when the default one lacks the type. The
                // first non-null match wins, in the order GetAssemblies returns them.
                result = result ??
                         GetNonDynamicAssemblies()
                             .Except(new[] {defaultAsm})
                             .Select(asm => asm.GetType(typeName))
                             .NonNull()
                             .FirstOrDefault();

                return result;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to resolve type by full name");
                return Maybe.None;
            }
        }

        private static IEnumerable<Assembly> GetNonDynamicAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies().Where(asm => !asm.IsDynamic);
        }
    }
}
