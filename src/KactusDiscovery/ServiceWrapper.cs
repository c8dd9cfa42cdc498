/*
 * Builds a client channel for a WCF contract over an unsecured net.tcp binding. Before the channel
 * exists, each operation's serializer behavior is swapped for one that serializes with that
 * operation's own known types. Apply takes any contract description, so a service endpoint's
 * contract can get the same behavior.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Crea el canal WCF del contrato T hacia net.tcp://{servidor}/{ruta}.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string path)
        {
            var binding = new NetTcpBinding(SecurityMode.None);
            var factory = new ChannelFactory<T>(binding, new EndpointAddress("net.tcp://" + server + "/" + path));
            // Runs before CreateChannel because the factory takes the contract's behaviors as they
            // stand when the channel is built.
            KnownTypesSerializerBehavior.Apply(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }

    /// <summary>
    /// Serializa con los ServiceKnownType de cada operacion, que Mono no entrega al serializador en operaciones sincronas.
    /// </summary>
    public class KnownTypesSerializerBehavior : DataContractSerializerOperationBehavior
    {
        readonly OperationDescription operation;

        public KnownTypesSerializerBehavior(OperationDescription operation) : base(operation)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            // The knownTypes argument is ignored in favor of the operation's KnownTypes
            // collection.
            return base.CreateSerializer(type, name, ns, operation.KnownTypes);
        }

        public static void Apply(ContractDescription contract)
        {
            foreach (var operation in contract.Operations)
            {
                // Removing first leaves each operation with one serializer behavior, the
                // replacement.
                operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operation.Behaviors.Add(new KnownTypesSerializerBehavior(operation));
            }
        }
    }
}
