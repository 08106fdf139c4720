using System.ServiceModel;

namespace KactusDiscovery {
	/// Crea el canal WCF hacia el servidor de aplicaciones Kactus (valueA: servidor, valueB: puerto).
	public class ServiceWrapper<T> {
		private T channel;

		public ServiceWrapper(string valueA, string valueB) {
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.Transport),
				new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/KNmReemdWCF"));
			channel = factory.CreateChannel();
		}

		public T Channel {
			get { return channel; }
		}
	}
}
