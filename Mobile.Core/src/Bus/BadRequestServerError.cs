/*
 * A bus message whose content pairs a server's error text with the queued HTTP message whose
 * request produced it.
 */
using Mobile.Core.DL;

namespace Mobile.Core.Bus
{
    public class BadRequestServerError : GenericTinyMessage<BadRequestServerErrorData>
	{
        public BadRequestServerError(object sender, BadRequestServerErrorData badRequestServerErrorData)
			: base(sender, badRequestServerErrorData)
		{ }


    }

    public class BadRequestServerErrorData
    {
		public string ErrorMessage { get; set; }

		public QueuableHttpMessage Request { get; set; }

	}
}
