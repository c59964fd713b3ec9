/*
 * Declares the option sets for the Xft types, and each member takes its implicit integer value in
 * declaration order, so reordering members changes stored values.
 */
namespace Xft
{
    public enum RSTYPE
    {
        /// <summary>
        /// NONE is 0, so an unassigned RSTYPE field defaults to it.
        /// </summary>
        NONE,
        SIMPLE,
        CURVE,
        CURVE01,
        RANDOM
    }

    public enum WRAP_TYPE
    {
        CLAMP,
        LOOP,
        REVERSE
    }

    public enum STYPE
    {
        BILLBOARD,
        BILLBOARD_SELF,
        XY,
        BILLBOARD_Y
    }

    public enum UV_STRETCH
    {
        Vertical,
        Horizontal
    }

    public enum RENDER_TYPE
    {
        Sprite,
        RibbonTrail,
        Cone,
        CustomMesh,
        Rope,
        SphericalBillboard
    }

    public enum UVTYPE
    {
        None,
        TextureSheetAnimation,
        UVScroll,
        UVScale
    }
}
