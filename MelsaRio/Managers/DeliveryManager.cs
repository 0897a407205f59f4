using RenleLix.NORSARIX.Model.Entities;
using RenleLix.NORSARIX.Model.Managers;
using RenleLix.NORSARIX.Services;
using RenleLix.NORSARIX.Security.Models;
using RenleLix.NORSARIX.Security.Services;

using MelsaRio.Models;

namespace MelsaRio.Managers
{
	/// <summary>
	/// DeliveryManager class (Manager for IDelivery Entity).
	/// </summary>
	/// <typeparam name="T">Model (Объект) </typeparam>
	public class DeliveryManager<T, TId> : EntityManager<T, TId>
		where T : class, IDelivery, IEntity<TId>
	{

		/// <summary>
		/// DeliveryManager constructor
		/// </summary>
		public DeliveryManager()
		{

		}

	}

	public class DeliveryManager : DeliveryManager<IDelivery, long>
	{
		public static DeliveryManager Instance { get { return Locator.GetServiceNotNull<DeliveryManager>(); } }
	}

}
