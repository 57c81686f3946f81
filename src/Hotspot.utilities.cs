using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

partial class HelpContent
{
    #region Hotspot Pattern Matching

    /// <summary>
    /// On success the outputs are the link kind, the target name from group 3 and the shown text
    /// from group 5. On failure they are None and nulls.
    /// </summary>
    public Boolean ProcessLinkText( String value, out LinkKind type, out String name, out String displayed )
    {
        Match hotspotMatch = LinkRegex.Match( value );
        if ( hotspotMatch.Success )
        {
            // type 
            type = ( hotspotMatch.Groups[ 2 ].Value == StringDecoder.Decode( -1375318524 ) ) ? ( LinkKind.Topic ) : ( LinkKind.Application );

            // Name and Displayed pattern
            name = hotspotMatch.Groups[ 3 ].Value;
            displayed = hotspotMatch.Groups[ 5 ].Value;

            // Its a link
            return true;
        }

        // Default value
        type = LinkKind.None;
        displayed = null;
        name = null;
        return false;
    }

    /// <summary>
    /// The first hotspot in list order whose polygon contains the point wins, and mousePath is that
    /// hotspot's path.
    /// </summary>
    public LinkArea? FindLinkFor( List<LinkArea> hotspotAreas, Rectangle bounds, Point client, out GraphicsPath mousePath )
    {
        // Locate path
        foreach ( LinkArea hotspot in hotspotAreas )
        {
            // Use the current bounds to scale and transform the hotspot data
            // to match the displayed bounds of the image (for aspect changing)
            mousePath = hotspot.Path( bounds );
            if ( mousePath.IsVisible( client ) )
                return hotspot;
        }

        // Not found
        mousePath = null;
        return null;
    }
    #endregion
}
