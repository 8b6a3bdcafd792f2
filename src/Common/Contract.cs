using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Common
{
    /// <summary>
    /// A contract is the public face of a component: its inputs are commands others send, its
    /// outputs are values others read. The attributes only describe the members.
    /// </summary>
    public abstract class Contract
    {
        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
        public sealed class InputAttribute : Attribute
        {
        }

        [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
        public sealed class OutputAttribute : Attribute
        {
        }

        /// <summary>Runs once, right after the contract is created and before anyone reads it.</summary>
        protected virtual void Initialize()
        {
        }

        internal static TContract Create<TContract>() where TContract : Contract, new()
        {
            var contract = new TContract();
            contract.Initialize();
            return contract;
        }
    }

    public abstract class Contract<T> : Contract where T : Contract<T>, new()
    {
        /// <summary>Creates an initialized child contract; the owner keeps it in a property.</summary>
        protected TSub GetSub<TSub>() where TSub : Contract, new() => Create<TSub>();
    }

    public static class ContractExtensions
    {
        private static readonly ConditionalWeakTable<MonoBehaviour, Dictionary<(Type, string), Contract>> Contracts =
            new ConditionalWeakTable<MonoBehaviour, Dictionary<(Type, string), Contract>>();

        /// <summary>
        /// The owner's contract of that type and id, created and initialized on first use; later calls
        /// give the same instance, so a re-enabled owner keeps its contract.
        /// </summary>
        public static T Get<T>(this MonoBehaviour owner, string id = "") where T : Contract, new()
        {
            var contracts = Contracts.GetOrCreateValue(owner);
            if (!contracts.TryGetValue((typeof(T), id), out var contract))
            {
                contract = Contract.Create<T>();
                contracts[(typeof(T), id)] = contract;
            }
            return (T)contract;
        }
    }
}
