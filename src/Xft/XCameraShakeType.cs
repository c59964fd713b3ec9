/*
 * Names two camera shake modes, Spring (value 0) and Curve (value 1).
 */
namespace Xft
{
    public enum XCameraShakeType
    {
        Spring,
        Curve
    }
}
