namespace KactusDiscovery
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.ServiceModel.Description;

    /// <summary>
    /// Mono builds the serializer of a synchronous operation without the operation's known types
    /// (the contract's ServiceKnownType), so an object[] sent in an object slot fails on either
    /// side. This behaviour hands the operation's known types to the serializer on both sides.
    /// </summary>
    internal class OperationKnownTypesBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        private OperationKnownTypesBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, this.operation.KnownTypes);
        }

        public static void Apply(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operation in endpoint.Contract.Operations)
            {
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new OperationKnownTypesBehavior(operation));
            }
        }
    }
}
