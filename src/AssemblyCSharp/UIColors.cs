/*
 * Named UI colours come from 0–255 channel values that FromRGBA scales into Unity's 0–1 range.
 */
using UnityEngine;

public class UIColors
{
    public static Color TITLE_SUCCESS = FromRGBA( 25, 153, 25 );
    public static Color TITLE_FAILURE = FromRGBA( 225, 3, 3 );
    
    public static Color FromRGBA( int r, int g, int b, int a = 255 )
    {
        // Float division keeps fractions, for example 25/255 gives about 0.098.
        return new Color( r/255.0f,
                         g/255.0f,
                         b/255.0f,
                         a/255.0f );
    }
}
