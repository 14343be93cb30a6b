using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Mono ignores [ServiceKnownType] on synchronous operations, so an object[] inside an object
    /// fails to serialize. This serializer knows object[]; both ends of the channel need it.
    /// </summary>
    public class SerializadorArreglos : DataContractSerializerOperationBehavior
    {
        public SerializadorArreglos(OperationDescription operacion) : base(operacion) { }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            List<Type> tipos = new List<Type>(knownTypes ?? new Type[0]);
            tipos.Add(typeof(object[]));
            return new DataContractSerializer(type, name, ns, tipos);
        }

        /// <summary>
        /// Puts this serializer on every operation of the endpoint's contract.
        /// </summary>
        public static void Aplicar(ServiceEndpoint endpoint)
        {
            foreach (OperationDescription operacion in endpoint.Contract.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorArreglos(operacion));
            }
        }
    }
}
