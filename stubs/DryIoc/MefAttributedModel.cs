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
            container.RegisterExports(assemblies.SelectMany(a => a.GetTypes()));

        /// <summary>
        /// Registers each class carrying [ExportEx] or [Export]: under the contract type (the class itself when none) and key, following
        /// IfAlreadyExported. All exports of a class share one factory, so a singleton is one object whichever export resolves it.
        /// Singleton unless [TransientReuse]/[Reuse(Transient)] or [PartCreationPolicy(NonShared)]; [TrackDisposableTransient]
        /// has the container dispose the transients it made.
        /// </summary>
        public static void RegisterExports(this IContainer container, IEnumerable<Type> types)
        {
            var concrete = (Container)container;
            foreach (var type in types.Where(t => t.IsClass && !t.IsAbstract))
            {
                var exports = type.GetCustomAttributes<ExportExAttribute>(false).ToList();
                var mefExports = type.GetCustomAttributes<ExportAttribute>(false).ToList();
                if (exports.Count == 0 && mefExports.Count == 0)
                {
                    continue;
                }

                var reuse = type.GetCustomAttribute<ReuseAttribute>(false) is ReuseAttribute reuseAttribute
                    ? reuseAttribute.ReuseType == ReuseType.Transient ? Reuse.Transient : Reuse.Singleton
                    : type.GetCustomAttribute<PartCreationPolicyAttribute>(false)?.CreationPolicy == CreationPolicy.NonShared
                        ? Reuse.Transient
                        : Reuse.Singleton;
                var factory = new Factory
                {
                    ImplementationType = type,
                    Reuse = reuse,
                    TrackDisposableTransient = type.IsDefined(typeof(TrackDisposableTransientAttribute), false)
                };

                foreach (var export in exports)
                {
                    concrete.RegisterExport(export.ContractType ?? type, export.ContractKey, factory, export.IfAlreadyExported);
                }

                foreach (var export in mefExports)
                {
                    concrete.RegisterExport(export.ContractType ?? type, export.ContractName, factory, IfAlreadyExported.AppendNotKeyed);
                }
            }
        }
    }
}
