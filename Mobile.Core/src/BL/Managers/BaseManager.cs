using Mobile.Core.BL.Contracts;
using Mobile.Core.BL;
using Mobile.Core.Utilities;
using Mobile.Core.DL;

namespace Mobile.Core.BL.Managers
{
	/// <summary>
	/// Non-generic base for managers without a current entity, such as DebugManagerBase.
	/// </summary>
	public abstract class BaseManager
	{
	}

	/// <summary>
	/// Holds one current entity per instance; SetCurrent and GetCurrent share one lock.
	/// </summary>
	public abstract class BaseManager<T> where T : IBusinessEntity
	{
		protected T Current { get; set; }

		readonly object locker = new object();

		/// <summary>
		/// Sets the current business entity of this manager
		/// </summary>
		public void SetCurrent(T item)
		{
			lock (locker)
			{
				this.Current = item;
			}
		}
		
		/// <summary>
		/// Returns the current business entity of this manager
		/// </summary>
		public T GetCurrent()
		{
			lock (locker)
			{
				return this.Current;
			}
		}
	}
}
