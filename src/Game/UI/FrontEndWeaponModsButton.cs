/*
 * Updates the button that opens the weapon-mod view. Refresh sets the box sprite from the
 * selection flag and shows a glow when the player holds unspent mod-point currency and the button
 * is not selected. It also writes the selected weapon's total mod points into the count label.
 */
using UnityEngine;

public class FrontEndWeaponModsButton : MonoBehaviour
{
    private const string c_DefaultButtonBoxSprite = "PurpleButtonBox";
    private const string c_SelectedButtonBoxSprite = "PurpleSelectedButton";
    private const string c_DisabledButtonBoxSprite = "PurpleCurrencyButton";
    private const string c_OrangeTextCol = "[FAA314]";

    public UILabel m_ModButtonLabel;
    public UILabel m_ModCountLabel;
    public UISprite m_ModButtonBox;
    public UISprite m_ModCountBox;
    public GameObject m_Glow;

    private void Awake()
    {

    }

    public void Refresh(bool bIsSelected)
    {
        bool bGlow = !bIsSelected && GameData.GetInstance().GetPlayerData().GetCurrentCurrency(ECurrencyType.ModPoints) > 0;
        NGUITools.SetActive(m_Glow, bGlow);
        m_ModButtonBox.spriteName = bIsSelected ? c_SelectedButtonBoxSprite : c_DefaultButtonBoxSprite;

        GameDataStoreWeaponItem weapon = UIScreen_WeaponDetails.GetInstance().GetSelectedWeapon();

        // When no weapon is selected, the count label keeps its previous text.
        if (weapon != null)
        {
            int iPoints = weapon.GetTotalModPoints();
            // Zero and one have their own localized strings. Larger counts, such as 3, are filled
            // into the STR_WEAPONMOD_NPOINTS format.
            if (iPoints == 0)
                m_ModCountLabel.text = Text.Get("STR_WEAPONMOD_NOPOINTS");
            else if (iPoints == 1)
                m_ModCountLabel.text = Text.Get("STR_WEAPONMOD_1POINT");
            else
                m_ModCountLabel.text = string.Format(Text.Get("STR_WEAPONMOD_NPOINTS"), iPoints);
        }
    }
}
