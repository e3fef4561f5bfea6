/*
 * Joins the accumulated Segments with slashes; for example, ["Buttons", "OK"] becomes
 * "Buttons/OK".
 */
using System.Collections.Generic;
using System.Text;
using Drarorel.SDK.Utilities;

public class LocalizationBase
{
    protected readonly StringBuilder builder = new StringBuilder();
    protected List<string> Segments = new List<string>();
    
    public string Build()
    {
        // Clearing the shared builder keeps text from an earlier Build out of this one.
        builder.Length = 0;
        
        for(int i = 0; i < Segments.Count - 1; i++)
        {
            builder.Append(Segments[i]).Append("/");
        }
        builder.Append(CollectionHelpers.Last<string>(Segments));

        return builder.ToString();
    }
}
