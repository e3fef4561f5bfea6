/*
 * Extension methods that write a shape or material id into the matching slot of a PoolAvatar.
 * AddShape finds the slot from the shape id through the avatar view definitions, while AddMaterial
 * takes the slot from the caller. In both, a type with no case leaves the avatar unchanged, and a
 * later call for the same slot overwrites the earlier id.
 */
using Drarorel.Multiplayer.Users;
using Assets.Scripts.Pool;

using PoolAvatar = Drarorel.Multiplayer.Users.PoolAvatar;

public static class AvatarHelper
{
    public static void AddShape(this PoolAvatar avatar, string ShapeId)
    {
        // Which field is written depends only on what GetShapeTypeById returns for this id; the
        // caller passes no type.
        PoolAvatar.ShapeTypes id = Pool.Defs.AvatarViewDef.GetShapeTypeById(ShapeId);

        switch (id)
        {
            case(PoolAvatar.ShapeTypes.Bottom_Body):
                avatar.BottomBody = ShapeId;
                break;
            case(PoolAvatar.ShapeTypes.Upper_Body):
                avatar.UpperBody = ShapeId;
                break;
            // Both ears share one field, so setting either ear replaces the other.
            case(PoolAvatar.ShapeTypes.Left_Ear):
            case(PoolAvatar.ShapeTypes.Right_Ear):
                avatar.Ear = ShapeId;
                break;
            case(PoolAvatar.ShapeTypes.Hair):
                avatar.Hair = ShapeId;
                break;
            case(PoolAvatar.ShapeTypes.Head):
                avatar.Head = ShapeId;
                break;
            case(PoolAvatar.ShapeTypes.Mustache):
                avatar.Mustache = ShapeId;
                break;
            case (PoolAvatar.ShapeTypes.Nose):
                avatar.Nose = ShapeId;
                break;
            case(PoolAvatar.ShapeTypes.Shoes):
                avatar.Shoes = ShapeId;
                break;
        }
    }
	
    public static void AddMaterial(this PoolAvatar avatar, string MatId, PoolAvatar.MaterialTypes type)
    {
        // The type is not checked against the id, so any string goes into the slot the caller
        // names.
        switch (type)
        {
            case(PoolAvatar.MaterialTypes.BottomBody):
                avatar.BottomBodyMat = MatId;
                break;
            case(PoolAvatar.MaterialTypes.Eyes):
                avatar.Eyes = MatId;
                break;
            case(PoolAvatar.MaterialTypes.EyeBrows):
                avatar.EyeBrows = MatId;
                break;
            case(PoolAvatar.MaterialTypes.Hair):
                avatar.HairMat = MatId;
                break;
            case(PoolAvatar.MaterialTypes.Mouth):
                avatar.Mouth = MatId;
                break;
            case(PoolAvatar.MaterialTypes.Shoes):
                avatar.ShoesMat = MatId;
                break;
            case(PoolAvatar.MaterialTypes.Skin):
                avatar.Skin = MatId;
                break;
            case(PoolAvatar.MaterialTypes.UpperBody):
                avatar.UpperBodyMat = MatId;
                break;
        }
    }
}
