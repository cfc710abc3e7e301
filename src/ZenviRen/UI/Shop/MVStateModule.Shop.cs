/*
 * Adds the shop scene module, passing the shop type if the message is a SwitchToShop and null
 * otherwise.
 */
using System.Collections.Generic;
using Melvezo;

public partial class MVStateModule
{
    static partial void CreateShopStateModules(MessageBase msg, List<IModule> modules)
    {
        var toShop = msg as SwitchToShop;
        modules.Add(new ZenviRen.UI.Shop.ShopSceneModule(toShop == null ? null : toShop.ShopType));
    }
}
