// Replaces the DryIocAttributes library: the export, import and reuse attributes that the parts put on their classes.
using System;

namespace DryIocAttributes
{
    /// <summary>What a registration does when its service type is registered already.</summary>
    public enum IfAlreadyExported
    {
        /// <summary>Adds one more implementation beside the registered ones (the default).</summary>
        AppendNotKeyed,
        /// <summary>Throws when the service type is registered already.</summary>
        Throw,
        /// <summary>Keeps the registration made before and drops this one.</summary>
        Keep,
        /// <summary>Replaces the registrations made before.</summary>
        Replace,
        /// <summary>Adds no second default registration where the service type has one; with a key, appends.</summary>
        NotRegisterDefault
    }

    public enum ReuseType
    {
        Transient,
        Singleton
    }

    /// <summary>Exports the class under a service type and an optional key.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field,
        AllowMultiple = true, Inherited = false)]
    public class ExportExAttribute : Attribute
    {
        public ExportExAttribute(Type contractType, IfAlreadyExported ifAlreadyExported = IfAlreadyExported.AppendNotKeyed)
            : this(null, contractType, ifAlreadyExported)
        {
        }

        public ExportExAttribute(object contractKey = null, Type contractType = null,
            IfAlreadyExported ifAlreadyExported = IfAlreadyExported.AppendNotKeyed)
        {
            ContractKey = contractKey;
            ContractType = contractType;
            IfAlreadyExported = ifAlreadyExported;
        }

        public object ContractKey { get; set; }

        public Type ContractType { get; set; }

        public IfAlreadyExported IfAlreadyExported { get; set; }
    }

    /// <summary>Injects the service registered under the key (and service type, where given).</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Property | AttributeTargets.Field)]
    public class ImportExAttribute : Attribute
    {
        public ImportExAttribute(object contractKey, Type contractType = null)
        {
            ContractKey = contractKey;
            ContractType = contractType;
        }

        public object ContractKey { get; }

        public Type ContractType { get; }
    }

    /// <summary>Sets how long the container keeps an exported object.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
    public class ReuseAttribute : Attribute
    {
        public ReuseAttribute(ReuseType reuseType)
        {
            ReuseType = reuseType;
        }

        /// <summary>[Reuse] with no kind: one shared object.</summary>
        public ReuseAttribute() : this(ReuseType.Singleton)
        {
        }

        public ReuseType ReuseType { get; }
    }

    /// <summary>A new object at each resolve.</summary>
    public class TransientReuseAttribute : ReuseAttribute
    {
        public TransientReuseAttribute() : base(ReuseType.Transient)
        {
        }
    }

    /// <summary>One object for the container's life.</summary>
    public class SingletonReuseAttribute : ReuseAttribute
    {
        public SingletonReuseAttribute() : base(ReuseType.Singleton)
        {
        }
    }

    /// <summary>The container disposes the transient objects it made of this class when it is disposed.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, Inherited = false)]
    public class TrackDisposableTransientAttribute : Attribute
    {
    }
}
