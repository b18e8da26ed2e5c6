// Stand-in for Zenject's injection attributes: [Inject] (with Id and Optional) and [InjectOptional].
using System;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field
        | AttributeTargets.Property | AttributeTargets.Parameter)]
    public abstract class InjectAttributeBase : Attribute
    {
        /// <summary>
        /// Zenject also has a Source property; this stub lacks it.
        /// </summary>
        public object Id { get; set; }
        public bool Optional { get; set; }
    }

    public sealed class InjectAttribute : InjectAttributeBase
    {
    }

    public sealed class InjectOptionalAttribute : InjectAttributeBase
    {
        public InjectOptionalAttribute()
        {
            Optional = true;
        }
    }
}
