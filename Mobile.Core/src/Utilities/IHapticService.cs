/*
 * Single-method contract for triggering a light haptic tap.
 */
namespace Mobile.Core.Utilities;

public interface IHapticService
{
    void LightTapHaptic();
}
