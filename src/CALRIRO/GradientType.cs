/*
 * Names five kinds of gradient, three of them radial.
 */
namespace CALRIRO
{
    //  Gradientの種類  //
    public enum GradientType
    {
        Horizontal,
        Vertical,
        Radial,
        RadialAspectFitWidth, 
        RadialAspectFitHeight,
    }
}
