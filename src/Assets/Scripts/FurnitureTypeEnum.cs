// Project enum missing from the sources, rewritten from its users (FurnitureBtn.FurnitureType, Bathroom, SaveLoader).
//The fixed bathroom fittings.
public enum FurnitureTypeEnum
{
    /// <summary>
    /// Declaration order fixes the values: Toilet 0, Basin 1, Tub 2.
    /// </summary>
    Toilet,
    Basin,
    Tub
}
