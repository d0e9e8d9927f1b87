/*
 * A value that may be absent: None, the default struct, has HasResult false. Result throws unless
 * a value is present, while TryGetValue returns default instead. Create turns null into None, but
 * the implicit conversion wraps any value, null included, with HasResult true.
 */
namespace Mobile.Core.Utilities
{
	using System.Diagnostics;

	using JetBrains.Annotations;

	[DebuggerDisplay("HasResult = {HasResult}, Result = {result}")]
	public readonly struct OptionalResult<T>
	{
		private readonly T result;

		[PublicAPI]
		public static OptionalResult<T> None;

		private OptionalResult(T result)
		{
			this.result = result;
			this.HasResult = true;
		}

		public bool HasResult { get; }

		[DebuggerDisplay("{result}")]
		public T Result
		{
			get
			{
				if (!this.HasResult)
				{
					throw new System.InvalidOperationException("OptionalResult doesn't have value!");
				}

				return this.result;
			}
		}

		public static OptionalResult<T> Create(T value)
		{
			if (value is not null)
			{
				return new OptionalResult<T>(value);
			}

			return OptionalResult<T>.None;
		}

		public bool TryGetValue(out T dialogResult)
		{
			dialogResult = this.HasResult ? this.result : default;
			return this.HasResult;
		}

		public static implicit operator OptionalResult<T>(T value) => new(value);
	}
}
