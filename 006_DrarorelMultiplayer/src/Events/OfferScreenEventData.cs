/*
 * Holds the contents of one offer screen event (texts, picture, button action with its data table,
 * button title and end time) as an event payload that exposes only getters. Fields are assigned
 * only inside Deserialize, because the parameterless constructor sets nothing. Deserialize and
 * Serialize must use the same keys so that data written by one can be read back by the other.
 */
using System;
using Drarorel.Multiplayer.OfferScreens;
using Drarorel.Collections;
using Drarorel.Serialization;
using Drarorel.Principal;

namespace Drarorel.Multiplayer.Events
{
	public class OfferScreenEventData : Serializable, IEventData
  {
    

    private short offerScreenID;
    private string key;
    private string title;
    private string message;
    private string karelMessage;
    private string picture;
    private OfferScreenButtonActionTypes buttonAction;
    private CustomTable buttonActionData;
    private string buttonTitle;
    private DateTime endTime;

    public short OfferScreenID
    {
      get { return offerScreenID; }
    }

    public string Key
    {
      get { return key; }
    }

    public string Title
    {
      get { return title; }
    }

    public string Message
    {
      get { return message; }
    }

    public string KarelMessage
    {
      get { return karelMessage; }
    }

    public string Picture
    {
      get { return picture; }
    }

    public OfferScreenButtonActionTypes ButtonAction
    {
      get { return buttonAction; }
    }

    public CustomTable ButtonActionData
    {
      get { return buttonActionData; }
    }

    public string ButtonTitle
    {
      get { return buttonTitle; }
    }

    public DateTime EndTime
    {
      get { return endTime; }
    }

    public OfferScreenEventData()
      : base()
    {
    }

    public override void Deserialize( Parser parser )
    {
      // Each key here must match the key used in Serialize, or the field is lost when the data is
      // written and read back.
      this.offerScreenID = 			parser.ReadInt16(		"id" );
      this.key = 						parser.ReadString(		"k",	false );
      this.title =					parser.ReadString(		"t",	false );
      this.message =					parser.ReadString(		"m",	false );
      this.karelMessage =				parser.ReadString(		"km",	false );
      this.picture =					parser.ReadString(		"p",	false );
      this.buttonAction =				(OfferScreenButtonActionTypes) parser.ReadEnum(typeof( OfferScreenButtonActionTypes ), "ba" );
      this.buttonActionData =			parser.ReadTable(		"bad",	null );
      this.buttonTitle =				parser.ReadString(		"bt",	false );

      // On streams older than version 40400, endTime keeps its default value, DateTime.MinValue.
      if (parser.Version >= 40400)
      {
        this.endTime =					parser.ReadDateTime(	"et" );
      }
    }

    /// <summary>
    /// Writes fields in the same order and under the same keys that Deserialize reads.
    /// </summary>
    public override void Serialize( Builder builder )
    {
      builder.Write( "id",  this.offerScreenID );
      builder.Write( "k",	this.key );
      builder.Write( "t",	this.title );
      builder.Write( "m",	this.message );
      builder.Write( "km",	this.karelMessage );
      builder.Write( "p",	this.picture );
      builder.Write(	"ba",	this.buttonAction );
      builder.Write( "bad",	this.buttonActionData );
      builder.Write( "bt",	this.buttonTitle );

      // This uses the same version threshold as Deserialize, so a builder targeting an older
      // version never writes "et"; both thresholds must change together.
      if (builder.Version >= 40400)
        builder.Write( "et",	this.endTime );
    }
  }
}
