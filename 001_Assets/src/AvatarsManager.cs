using Assets.Scripts.Common.View;
using Drarorel.Multiplayer.Products;
using Drarorel.Multiplayer.Users;
using UnityEngine;
using Assets.Scripts.Pool;


#pragma warning disable 0219

/// <summary>
/// A global controller than can be on any scene without 
/// attaching in GO.
/// </summary>
public class AvatarsManager : BaseUIManager
{
    public AvatarView CreateAvatarBy(string bodyType){

        var avatar = this.CreateAvatarBy();

        // Only the body type is set; the rest stays at PoolAvatar defaults.
        var modelAvatar = new PoolAvatar() { BodyType = bodyType };
        avatar.UpdateAvatar(modelAvatar);

        return avatar;
    }

    public AvatarView CreateAvatarBy(GameObject parent = null){

        // All avatars come from the single AvatarBase prefab.
        var prefab = CommonLocator.Assets.GetAvatarMediatorPrefabByID("AvatarBase", string.Empty);
        return Instantiate<AvatarView>(prefab, parent);
    }

    public AvatarView CreateRandomAvatar(GameObject parent){

        var view = this.CreateAvatarBy(parent);

        view.UpdateAvatar(GetRandomAvatar());

        return view;
    }

    public AvatarView CreateAvatar(PoolAvatar model, GameObject parent = null){

        var view = this.CreateAvatarBy(parent);

        view.UpdateAvatar(model);

        return view;
    }

    public PoolAvatar GetRandomAvatar() {

        var avatarDefs = Assets.Scripts.Pool.Pool.Defs.Avatars;
        // Random choice is limited to avatars that IsForFree accepts.
        return avatarDefs.GetRandomAvatar(IsForFree).AvatarProfile;
    }

    /// <summary>
    /// Free means not special, with no prices, and not part of any avatar package; any one of these
    /// makes it paid.
    /// </summary>
    public bool IsForFree(Drarorel.Multiplayer.Products.Avatar avatar){
        bool isFree = false;

        // verificar se o item é free pelo tipo
        if(avatar.Category != AvatarCategory.SPECIAL) {
            // caso o preço seja null ou a lista de preços estiver vazia
            if(avatar.Prices == null || avatar.Prices.Count == 0){
                // se colocar algum tipo de preço nas definições também, 
                // ele não é free
                isFree = Pool.Defs.AvatarPackages.GetItemByKey(avatar.Key) == null;
            }
        }

        return isFree;
    }

    /// <summary>
    /// Gives the owner the next of its avatars after the one it wears, wrapping round.
    /// </summary>
    public void GetNextUserAvatar() {
        StepUserAvatar(1);
    }

    public void GetPrevUserAvatar() {
        StepUserAvatar(-1);
    }

    private void StepUserAvatar(int step) {
        var avatars = Pool.Model.Inv.GetAvatars();
        if (avatars.Count == 0) return;
        int current = avatars.FindIndex(a => a.AvatarProfile == Pool.Model.Owner.GameAvatar);
        Pool.Model.Owner.SetGameAvatar(avatars[(current + step + avatars.Count) % avatars.Count]);
    }
    
}
