/// <summary>
/// Chip kinds: Reserved is -1, None is 0, the chips and gem blockers follow from 1, and
/// AvailableForPlacement stands apart at 999.
/// </summary>
public enum ChipType
{
    Reserved = -1,
    None,
    Food,
    Wood,
    Stone,
    BluePotion,
    Shield,
    Skull,
    Gargulia,
    Helmet,
    Eye,
    Crow,
    Morningstar,
    WhiteOwl,
    GreenBottle,
    Amphora,
    Bomb,
    PortalGem,
    BlueGemBlocker,
    OrangeGemBlocker,
    RedGemBlocker,
    GreenGemBlocker,
    UnderChip,
    White_Cucumber,
    AvailableForPlacement = 999
}
