using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Hands each operation's ServiceKnownType types to its serializers. Mono's message formatter
    /// leaves them out of synchronous operations, so an object[] inside an Object value could not
    /// travel; under the .NET Framework the list it receives already holds them.
    /// </summary>
    public class KnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        readonly OperationDescription operation;

        KnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        /// <summary>
        /// Puts this behavior in place of the default one on every operation of the contract.
        /// </summary>
        public static void Apply(ContractDescription contract)
        {
            foreach (var _operation in contract.Operations)
            {
                _operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                _operation.Behaviors.Add(new KnownTypesBehavior(_operation));
            }
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
        }
    }
}
