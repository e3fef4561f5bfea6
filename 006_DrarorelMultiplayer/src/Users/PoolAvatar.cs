/*
 * Describes an avatar's look as asset id strings: one string per body shape and per material, plus
 * a body type. Each setter stores its string and also writes it into a shape or material
 * dictionary keyed by the two enums, so ShapeByType and MaterialByType can look assets up by slot.
 * Some setters fill several slots at once. The constructor creates the dictionaries first and then
 * runs every setter with default ids. Deserialize goes through the same setters, so the fields and
 * dictionaries stay in step.
 */
using System;
using System.Collections.Generic;
using Drarorel.Diagnostics;
using Drarorel.Serialization;

namespace Drarorel.Multiplayer.Users
{
    [Serializable]
    public class PoolAvatar : Serializable
    {
		/// <summary>
		/// UpperBody through EARRIGHT take the values 0 to 9 in order, and every later name equals
		/// one of them. A lookup treats rear and EARRIGHT as one key (9), and TextureEyebrows as
		/// None (8).
		/// </summary>
		public enum ShapeTypes
		{
			UpperBody,
			BottomBody,
			Shoes,
			Head,
			Ear,
			Hair,
			Mustache,
			Nose,
			None,
			/// <summary>
			/// The right ear, where a view keeps the two ears apart (Ear is the left one).
			/// </summary>
			EARRIGHT,
			/// <summary>
			/// The eyebrow texture, which is no shape of its own (so no shape: the views skip it).
			/// </summary>
			TextureEyebrows = None,

			// Other names the avatar views use for the shapes above.
			UPPERBODY = UpperBody, Upper_Body = UpperBody, UpperClothes = UpperBody,
			BOTTOMBODY = BottomBody, Bottom_Body = BottomBody, BottomClothes = BottomBody,
			SHOES = Shoes, UsualShoes = Shoes,
			HEAD = Head,
			EARLEFT = Ear, Left_Ear = Ear, lear = Ear,
			Right_Ear = EARRIGHT, rear = EARRIGHT,
			HAIR = Hair, Haricut = Hair,
			MUSTACHE = Mustache,
			NOSE = Nose,
			NONE = None
		}
		
		/// <summary>
		/// UpperBody through texborder take the values 0 to 19 in order (None is 11, Earright is
		/// 12). The later names reuse those numbers, so Skin, Face and texhead all look up Head
		/// (3).
		/// </summary>
		public enum MaterialTypes
		{
			UpperBody,
			BottomBody,
			Shoes,
			Head,
			Ear,
			Hair,
			Mustache,
			Nose,
			EyeBrows,
			Eye,
			Mouth,
			None,
			/// <summary>
			/// Materials the avatar views keep apart from the ones above: the right ear, the neck,
			/// the body and hand sides, the sign and the border.
			/// </summary>
			Earright,
			Neck,
			texleftbody,
			texrightbody,
			texlefthand,
			texrighthand,
			texsign,
			texborder,

			// Other names the avatar views use for the materials above.
			Upperbody = UpperBody, texbody = UpperBody,
			Bottombody = BottomBody,
			Skin = Head, Face = Head, texhead = Head,
			Earleft = Ear, texear = Ear,
			Haricut = Hair, texhair = Hair,
			EYEBROW = EyeBrows,
			EYE = Eye, Eyes = Eye, texeyes = Eye,
			MOUTH = Mouth
		}

        /// <summary>
        /// Only the property setters below fill this. None of them writes ShapeTypes.None, so
        /// TextureEyebrows and NONE always find nothing.
        /// </summary>
        private Dictionary<ShapeTypes, String> shapeByTypes;
		/// <summary>
		/// Only the setters fill this. Earright, Neck, the tex side, hand, sign and border
		/// materials and None are never written, so MaterialByType returns null for them.
		/// </summary>
		private Dictionary<MaterialTypes, String> materialsByTypes;

		public String ShapeByType( ShapeTypes type )
		{
			// A type that no setter has filled has no shape: null.
			String id;
			// A slot whose setter stored null also yields null, so callers cannot tell an unset
			// slot from a null id.
			return this.shapeByTypes.TryGetValue( type, out id ) ? id : null;
		}

		public String MaterialByType( MaterialTypes type )
		{
			String id;
			// Mustache materials come back with the HairMat id, because the HairMat setter fills
			// both slots.
			return this.materialsByTypes.TryGetValue( type, out id ) ? id : null;
		}
        #region Properties

        #region AvatarStorage

        public String EyeBrows
        {  
            get
            { return this.eyeBrows; }
            set
            {
                // Each material setter writes the dictionary before the field. The constructor
                // must have created materialsByTypes first, or this assignment throws a
                // NullReferenceException.
                this.materialsByTypes [ MaterialTypes.EyeBrows ] = value;
                this.eyeBrows = value;
            }
        }

        public String Eyes
        {
            get
            { return this.eyes; }
            set
            {
                this.materialsByTypes [ MaterialTypes.Eye ] = value;
                this.eyes = value;
            }
        }

        public String Mouth
        {
            get
            { return this.mouth; }
            set
            {
                this.materialsByTypes [ MaterialTypes.Mouth ] = value;
                this.mouth = value;
            }
        }

        public String HairMat
        {
            get
            { return this.hairMat; }
            set
            {
                this.materialsByTypes [ MaterialTypes.Hair ] = value;
				// Hair and mustache share one material: setting HairMat fills both the Hair and
				// Mustache slots with the same id.
				this.materialsByTypes [ MaterialTypes.Mustache ] = value;
                this.hairMat = value;
            }
        }

        public String ShoesMat
        {
            get
            { return this.shoesMat; }
            set
            {
                this.materialsByTypes [ MaterialTypes.Shoes ] = value;
                this.shoesMat = value;
            }
        }

        public String BottomBodyMat
        {
            get
            { return this.bottomBodyMat; }
            set {
                this.materialsByTypes [ MaterialTypes.BottomBody ] = value;
                this.bottomBodyMat = value;
            }
        }

        public String UpperBodyMat
        {
            get
            { return this.upperBodyMat; }
            set {
                this.materialsByTypes [ MaterialTypes.UpperBody ] = value;
                this.upperBodyMat = value;
            }
        }

        public String Skin
        {  
            get
            { return this.skin; }
            set
            {
                // Skin is the material of head, nose and ear at once. This is the only setter that
                // writes those three slots, so they always hold the same id.
                this.materialsByTypes [ MaterialTypes.Head ] = value;
                this.materialsByTypes [ MaterialTypes.Nose ] = value;
                this.materialsByTypes [ MaterialTypes.Ear ] = value;
                this.skin = value;
            }
        }

        public String BodyType
        {  
            get
            { return this.bodyType; }
            // The only property without a dictionary entry, so neither lookup can return the body
            // type.
            set
            { this.bodyType = value; }
        }

        public String UpperBody
        {  
            get
            { return this.upperBody; }
            set
            {
                // Shape setters write shapeByTypes the same way, each to its own ShapeTypes slot.
                this.shapeByTypes [ ShapeTypes.UpperBody ] = value;
                this.upperBody = value;
            }
        }

        public String BottomBody
        {  
            get
            { return this.bottomBody; }
            set
            {
                this.shapeByTypes [ ShapeTypes.BottomBody ] = value;
                this.bottomBody = value;
            }
        }

        public String Shoes
        {  
            get
            { return this.shoes; }
            set
            {
                this.shapeByTypes [ ShapeTypes.Shoes ] = value;
                this.shoes = value;
            }
        }

        public String Head
        {  
            get
            { return this.head; }
            set
            {
                this.shapeByTypes [ ShapeTypes.Head ] = value;
                this.head = value;
            }
        }

        public String Hair
        {  
            get
            { return this.hair; }
            set
            {
                this.shapeByTypes [ ShapeTypes.Hair ] = value;
                this.hair = value;
            }
        }

        public String Mustache
        {  
            get
            { return this.mustache; }
            set
            {
                this.shapeByTypes [ ShapeTypes.Mustache ] = value;
                this.mustache = value;
            }
        }

        public String Nose
        {  
            get
            { return this.nose; }
            set
            {
                this.shapeByTypes [ ShapeTypes.Nose ] = value;
                this.nose = value;
            }
        }

        public String Ear
        {  
            get
            { return this.ear; }
            set
            {
                this.shapeByTypes [ ShapeTypes.Ear ] = value;
                // One ear shape serves both sides, so Ear, EARRIGHT, lear and rear all return this
                // id.
                this.shapeByTypes [ ShapeTypes.EARRIGHT ] = value;
                this.ear = value;
            }
        }

		String bodyType;
		String upperBody;
		String bottomBody;
		String shoes;
		String head;
		String hair;
		String mustache;
		String nose;
		String ear;
		String skin;

		String upperBodyMat;
		String bottomBodyMat;
		String shoesMat;
		String hairMat;
		String eyeBrows;
		String eyes;
		String mouth;
        

        #endregion

        #endregion

        public PoolAvatar()
        {
		
            // Both dictionaries must exist before the setter calls below, since every setter
            // except BodyType writes into one of them.
            shapeByTypes = new Dictionary<ShapeTypes, String>();
			materialsByTypes = new Dictionary<MaterialTypes, String>();

            this.BodyType = "AvatarA_DummySkin";
            this.UpperBody = "AvatarA_UpperBodyA";
            this.BottomBody = "AvatarA_BottomBodyA";
            this.Shoes = "AvatarA_ShoesA";
            this.Head = "Head1";
            this.Hair = "Hair1";
            this.Mustache = "Mustache0";
            this.Nose = "Nose1";
            this.Ear ="Ear1";
            this.Skin = "AvatarSkin1";

            // The upper body, bottom body and shoes start with one shared material id.
            this.UpperBodyMat = "AvatarBodyUV01";
            this.BottomBodyMat = "AvatarBodyUV01";
            this.ShoesMat = "AvatarBodyUV01";
            this.HairMat = "HairColorized";
            this.EyeBrows = "AvatarColorizedEyebrows1";
            this.Eyes = "AvatarEyes1";
            this.Mouth ="AvatarMouth1";
        }

        //-----------------------------------------------------------------------------
        public override void Deserialize( Parser parser )
        {   
            // Every value goes through its setter, so the dictionaries are rewritten along with
            // the fields. Each slot is written by exactly one setter, so the order of these reads
            // does not change the result.
            this.BodyType = parser.ReadString( "bodyType", false );
            this.UpperBody = parser.ReadString( "upperBody", false );
            this.BottomBody = parser.ReadString( "bottomBody", false );
            this.Shoes = parser.ReadString( "shoes", false );
            this.Head = parser.ReadString( "head", false );
            this.Hair = parser.ReadString( "hair", false );
            this.Mustache = parser.ReadString( "mustache", false );
            this.Nose = parser.ReadString( "nose", false );
            this.Ear = parser.ReadString( "ear", false );

            this.UpperBodyMat = parser.ReadString( "upperBodyMat", false );
 
            this.ShoesMat = parser.ReadString( "shoesMat", false );
            this.HairMat = parser.ReadString( "hairMat", false );
            this.EyeBrows = parser.ReadString( "eyeBrows", false );
            this.Eyes = parser.ReadString( "eyes", false );
            this.Mouth = parser.ReadString( "mouth", false );
            this.Skin = parser.ReadString( "skin", false );
            this.BottomBodyMat = parser.ReadString( "bottomBodyMat", false );
        }

        //-----------------------------------------------------------------------------
        public override void Serialize( Builder builder )
        {         
            // Writes the backing fields directly. The dictionaries are not serialized, because
            // Deserialize rebuilds them through the setters.
            builder.Write("bodyType", this.bodyType);
            builder.Write("upperBody", this.upperBody);
            builder.Write("bottomBody", this.bottomBody);
            builder.Write("shoes", this.shoes);
            builder.Write("head", this.head);
            builder.Write("hair", this.hair);
            builder.Write("mustache", this.mustache);
            builder.Write("nose", this.nose);
            builder.Write("ear", this.ear);
            builder.Write("upperBodyMat", this.upperBodyMat);
            builder.Write("shoesMat", this.shoesMat);
            builder.Write("hairMat", this.hairMat);
            builder.Write("eyeBrows", this.eyeBrows);
            builder.Write("eyes", this.eyes);
            builder.Write("mouth", this.mouth);
            builder.Write("skin", this.skin);
            builder.Write("bottomBodyMat", this.bottomBodyMat);
        }
    }
}
