// Project enum missing from the sources, rewritten from its users (FloorData, Floor, Wall, the tile pattern buttons that cast 3–11 to it).
//How tiles are laid: the int values are fixed (the pattern buttons pass 3–11).
public enum PlaceMethod
{
    Null,
    Format,
    Random,
    /// <summary>
    /// parallelVertical is 3 and staggeredSlope is 11, the range the pattern buttons cast.
    /// </summary>
    parallelVertical,
    randomVertical,
    staggeredVertical,
    parallelHorizontal,
    randomHorizontal,
    staggeredHorizontal,
    parallelSlope,
    randomSlope,
    staggeredSlope
}
