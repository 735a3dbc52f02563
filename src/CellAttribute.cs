/// <summary>
/// Cell flags; CA_GlowingPiece7 is pinned at 7, leaving 5 and 6 unused, and later members continue
/// from 8.
/// </summary>
public enum CellAttribute
{
    CA_Normal,
    CA_DontMove,
    CA_Key,
    CA_SpecialChecked,
    CA_DontDelete,
    CA_GlowingPiece7 = 0x7,
    CA_GlowingPieceX,
    CA_OB_OpenOnRepair,
    CA_TC_Start,
    CA_OB_Accessible,
    CA_RV_Accessible,
    CA_NoPopup
}
