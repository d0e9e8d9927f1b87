/*
 * REST client contract extended with a call that updates the telematics configuration response.
 */
namespace Mobile.Core.SAL.Telematics
{
    public interface ITelematicsRestClient : IRestClient
    {
        void UpdateTelematicsConfigurationResponse();
    }
}
