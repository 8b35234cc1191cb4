// Replaces the DryIoc.MefAttributedModel library: the attributed-model rules and RegisterExports, which registers the [ExportEx]/[Export] classes.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reflection;
using DryIocAttributes;

namespace DryIoc.MefAttributedModel
{
    public static class AttributedModel
    {
        /// <summary>Constructors marked [ImportingConstructor] are used, and [ImportEx]/[Import] on parameters pick the key and service type.</summary>
        public static Rules WithMefAttributedModel(this Rules rules) => rules.With(r => r.AttributedModel = true);

        public static Rules WithMefRules(this Rules rules) => rules.WithMefAttributedModel();

        /// <summary>Several exports may share one contract key.</summary>
        public static IContainer WithMultipleSameContractNamesSupport(this IContainer container)
        {
            var concrete = (Container)container;
            concrete.Rules = concrete.Rules.With(r => r.MultipleSameContractNames = true);
            return concrete;
        }

        public static void RegisterExports(this IContainer container, params Assembly[] assemblies) =>
            container.RegisterExports((IEnumerable<Assembly>)assemblies);

        public static void RegisterExports(this IContainer container, IEnumerable<Assembly> assemblies) =>
            container.RegisterExports(assemblies.SelectMany(LoadableTypes));

        /// <summary>
        /// Registers each class carrying [ExportEx] or [Export]: under the contract type (the class itself when none) and key, following
        /// IfAlreadyExported. All exports of a class share one factory, so a singleton is one object whichever export resolves it.
        /// Singleton unless [TransientReuse]/[Reuse(Transient)] or [PartCreationPolicy(NonShared)]; [TrackDisposableTransient]
        /// has the container dispose the transients it made.
        /// A method, property or field carrying an export is a factory member: it makes its contract type (its own return type when
        /// none) at each resolve unless a reuse attribute on it says otherwise; an instance member is called on the declaring class,
        /// made by the container like an exported class (the same object when that class is exported too).
        /// </summary>
        public static void RegisterExports(this IContainer container, IEnumerable<Type> types)
        {
            var concrete = (Container)container;
            foreach (var type in types.Where(t => t.IsClass))
            {
                if (!TryGetMembers(type, out var members))
                {
                    continue;
                }

                var factory = new Factory
                {
                    ImplementationType = type,
                    Reuse = GetReuse(type) ?? Reuse.Singleton,
                    TrackDisposableTransient = type.IsDefined(typeof(TrackDisposableTransientAttribute), false)
                };
                if (!type.IsAbstract)
                {
                    Register(concrete, type, factory);
                }

                foreach (var member in members)
                {
                    var isStatic = member is MethodInfo method ? method.IsStatic
                        : member is PropertyInfo property ? property.GetGetMethod(true)?.IsStatic == true
                        : ((FieldInfo)member).IsStatic;
                    if (!isStatic && type.IsAbstract)
                    {
                        continue;
                    }

                    Register(concrete, Factory.ReturnType(member), new Factory
                    {
                        Member = member,
                        Owner = isStatic ? null : factory,
                        Reuse = GetReuse(member) ?? Reuse.Transient,
                        TrackDisposableTransient = member.IsDefined(typeof(TrackDisposableTransientAttribute), false)
                    }, member);
                }
            }
        }

        /// <summary>The types of the assembly that load; a type that cannot load (its dependency missing) cannot be composed either.</summary>
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>False when the type does not load after all (a member's signature needs a missing assembly): it cannot be composed.</summary>
        private static bool TryGetMembers(Type type, out MemberInfo[] members)
        {
            try
            {
                members = type.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly)
                    .Where(m => (m is MethodInfo || m is PropertyInfo || m is FieldInfo)
                                && (m.IsDefined(typeof(ExportExAttribute), false) || m.IsDefined(typeof(ExportAttribute), false)))
                    .ToArray();
                return true;
            }
            catch (TypeLoadException)
            {
                members = null;
                return false;
            }
        }

        private static void Register(Container container, Type madeType, Factory factory, MemberInfo source = null)
        {
            source = source ?? madeType;
            foreach (var export in source.GetCustomAttributes<ExportExAttribute>(false))
            {
                container.RegisterExport(ServiceType(export.ContractType ?? madeType), export.ContractKey, factory, export.IfAlreadyExported);
            }

            foreach (var export in source.GetCustomAttributes<ExportAttribute>(false))
            {
                container.RegisterExport(ServiceType(export.ContractType ?? madeType), export.ContractName, factory, IfAlreadyExported.AppendNotKeyed);
            }
        }

        /// <summary>A service type still open (the return type of a generic factory method) registers as its generic definition.</summary>
        private static Type ServiceType(Type type) =>
            type.IsGenericType && type.ContainsGenericParameters ? type.GetGenericTypeDefinition() : type;

        private static IReuse GetReuse(MemberInfo member) =>
            member.GetCustomAttribute<ReuseAttribute>(false) is ReuseAttribute reuseAttribute
                ? reuseAttribute.ReuseType == ReuseType.Transient ? Reuse.Transient : Reuse.Singleton
                : member.GetCustomAttribute<PartCreationPolicyAttribute>(false)?.CreationPolicy == CreationPolicy.NonShared
                    ? Reuse.Transient
                    : null;
    }
}
