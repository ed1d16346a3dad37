/// <summary>
/// The enchant pages in the order UIObjEnchantingBottom steps through them: each value is the index
/// of its page name in UIObjEnchantingBottom._pagename.
/// </summary>
public enum EnchantingFlow
{
    EnchaneMenu,
    SelectItem,
    EnchantingMenu,
    EnchantingOverView,
}
