/*
 * XftEventType names each camera effect separately, while XEventType has a single CameraEffect
 * member.
 */
namespace Xft
{
    public enum XftEventType
    {
        CameraShake,

        Sound,
        Light,
        CameraRadialBlur,
        CameraGlow,
        CameraRadialBlurMask,
        CameraColorInverse,
        TimeScale,
    }

    public enum XEventType
    {
        CameraShake,
        Sound,
        Light,
        CameraEffect,
        TimeScale,
    }
}
