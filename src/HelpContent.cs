using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;

using SysRTF = System.Windows.Forms.RichTextBox;

internal sealed partial class HelpContent
{
    // static configuration data
    protected static IFormatProvider NumberFormat = CultureInfo.CreateSpecificCulture( "en-US" );
    /// <summary>
    /// The two placeholders are filled by the static constructor before the regex is built, so this
    /// string must keep exactly the {0} and {1} slots.
    /// </summary>
    protected static String LinkPattern = @"(\[({0}|{1}):)([^|\]]*)(\|)([^\]]*)(\])";
    protected static String AreaPattern = StringDecoder.Decode( -1375319698 );
    protected static String ImagePattern = StringDecoder.Decode( -1375319698 );
    protected static String CommandPattern = @"^#({0}|{1}|{2})<([^|>]*)\|([^>]*)>$";
    protected static String MarkerFormat = StringDecoder.Decode( -1375319619 );
    protected static String RtfStartMarker = String.Format( MarkerFormat, StringDecoder.Decode( -1375319606 ) );
    protected static String RtfEndMarker = String.Format( MarkerFormat, StringDecoder.Decode( -1375319587 ) );
    protected static String TextStartMarker = String.Format( MarkerFormat, StringDecoder.Decode( -1375319570 ) );
    protected static String TextEndMarker = String.Format( MarkerFormat, StringDecoder.Decode( -1375319566 ) );
    protected static Regex LinkRegex;
    protected static Regex CommandRegex;
    protected static Regex ImageRegex;
    protected static Regex AreaRegex;
    protected static ImageList OutlineImages = new ImageList();
    /// <summary>
    /// This is indexed by flags: 4 when the node has children, 2 when its entry has a link name,
    /// and 1 when it is expanded. For example, children plus a link while collapsed gives 4|2 = 6,
    /// which is "OL". Index 7 gives "CL".
    /// </summary>
    protected static String[] OutlineImageKeys = new String[] { "O", "O", "O", "O", "CD", "C", "OL", "CL" };

    // The editor showing the contents, the images and the outline tree
    protected RichTextBoxBase Editor;
    protected IDictionary<String, Image> Images;
    protected TreeView Outline;

    /// <summary>
    /// The patterns are formatted first and the regexes are built from the formatted text
    /// afterwards. Swapping these two blocks would compile the raw {0} placeholders.
    /// </summary>
    static HelpContent()
    {
        // Initialize the image list
        OutlineImages.ImageSize = new Size( 16, 16 );
        OutlineImages.Images.Add( "O", ImageResources.HelpOpenBook() );
        OutlineImages.Images.Add( "CL", ImageResources.HelpClosedBookLink() );
        OutlineImages.Images.Add( "OL", ImageResources.HelpOpenBookLink() );
        OutlineImages.Images.Add( "C", ImageResources.HelpClosedBook() );
        OutlineImages.Images.Add( "CD", ImageResources.HelpClosedBookDotted() );

        // Correct the patterns
        LinkPattern = String.Format( LinkPattern, Regex.Escape( StringDecoder.Decode( -1375318524 ) ), Regex.Escape( "@" ) );
        CommandPattern = String.Format( CommandPattern, Regex.Escape( "0" ), Regex.Escape( StringDecoder.Decode( -1375318500 ) ), Regex.Escape( StringDecoder.Decode( -1375318508 ) ) );
        AreaPattern = String.Format( AreaPattern, Regex.Escape( "SHEAXO38202" ) );
        ImagePattern = String.Format( ImagePattern, Regex.Escape( "PICT" ) );

        // Initialize Regular Expressions
        LinkRegex = new Regex( LinkPattern );
        // Multiline makes ^ and $ match at each line, so a command code is matched on its own line
        // inside the whole document.
        CommandRegex = new Regex( CommandPattern, RegexOptions.Multiline );
        AreaRegex = new Regex( AreaPattern );
        ImageRegex = new Regex( ImagePattern );
    }

    // Initialize from byte-stream
    public HelpContent( byte[] data )
        : this( data, null, null, null )
    { }

    // Initialize from RTF text
    public HelpContent( String data )
        : this( data, null, null, null )
    { }

    // The helpContents for this layout
    protected RichTextBoxBase TextEditor = new RichTextBoxBase();

    /// <summary>
    /// These are keyed by the character offset just after an area block, and each entry holds every
    /// hotspot declared there.
    /// </summary>
    protected Dictionary<int, List<LinkArea>> ObjectAreas = new Dictionary<int, List<LinkArea>>();
    protected Dictionary<String, HelpTopic> TopicMap = new Dictionary<String, HelpTopic>();
    /// <summary>
    /// This is sorted by character offset, so GetTopicAtIndex and GetTopicStartLength can walk
    /// topics in document order.
    /// </summary>
    protected SortedDictionary<int, HelpTopic> TopicIndex = new SortedDictionary<int, HelpTopic>();
    protected Dictionary<String, HashSet<HelpTopic>> KeywordTopics = new Dictionary<String, HashSet<HelpTopic>>();

    // Create the help layout with a given set of images
    public HelpContent( byte[] data, IDictionary<String,Image> images, RichTextBoxBase editor, TreeView treeview )
    {
        // Translate the data into the underlying RichTextBox
        using ( MemoryStream compressed = new MemoryStream( data ) )
        using ( MemoryStream decompressed = new MemoryStream() )
        {
            // Decompress the binary data into the working helpData structure
            if ( RtfDecompressor.DecompressStream( compressed, decompressed ) )
            {
                // Load the RTF data
                decompressed.Position = 0;
                // The stream is rewound first because the decompressor leaves the position at the
                // end of the written data.
                TextEditor.SetRtfStream( decompressed );
            } else
            {
                // Decompression failure aborts construction before any editor, image or tree field
                // is assigned.
                throw new InvalidOperationException();
            }
        }

        Editor = editor;
        Outline = treeview;
        Images = images;
        // This must run after the fields above are assigned, because it reads Editor, Outline and
        // Images.
        ProcessProperties();
    }

    // Create the help layout with a given set of images
    public HelpContent( String data, IDictionary<String, Image> images, RichTextBoxBase editor, TreeView treeview )
    {
        // Initialize the RichTextBox
        TextEditor.Rtf = data;

        Editor = editor;
        Outline = treeview;
        Images = images;
        ProcessProperties();
    }

    // Process the contents of the RichTextBox and transform various tagged 
    // codes into links, colors and other markup data
    protected void ProcessTextbox(RichTextBoxBase textBox, bool processTopicStructure, bool processContextLinks, bool processObjectAreas, bool makePictures)
    {
        // MakeLinks and the picture insertion edit the text, so read-only is lifted here and the
        // caller's value is put back at the end.
        Boolean readOnly = textBox.ReadOnly;
        textBox.ReadOnly = false;

        // Find all help links
        if ( processTopicStructure )
            textBox.MakeLinks( LinkRegex, new Int32[] { 1, 2, 3, 4, 6 }, new Int32[] { 0 } );
        else
            textBox.MakeLinks( LinkRegex, new Int32[] { }, new Int32[] { } );

        // process context identifier links
        if ( processContextLinks )
        {
            // Only context-identifier codes that were actually turned into links register topics
            // and keywords.
            foreach ( Match match in textBox.MakeLinks( CommandRegex, new Int32[] { 0 }, new Int32[] { } ) )
                ProcessContextIdLink( match );
        }

        // process all object area links blocks
        if ( processObjectAreas )
        {
            // The area blocks are only recorded as offsets with polygons; the text itself is left
            // as MakeLinks produces it.
            foreach ( Match match in textBox.MakeLinks( AreaRegex, new Int32[] { 0 }, new Int32[] { } ) )
                ProcessTopicLink( match );
        }

        // create the picture links 
        if (makePictures && Images != null && Images.Count > 0)
        {
            // Make sure we dispose of the "dummy" picture
            ControlHost.DisposeOwnedControls( textBox );

            // Search
            foreach ( Match match in textBox.MakeLinks( ImageRegex, new Int32[] { }, new Int32[] { } ) )
                ProcessObjectLink( textBox, match );
        }

        textBox.ReadOnly = readOnly;
    }

    // Process embedded image objects
    protected void ProcessObjectLink( RichTextBoxBase textBox, Match match )
    {
        // Split the Link into its parts
        String linkInfo = match.Groups[3].Value;
        ProcessObjectLinkInfo( textBox, linkInfo, match.Index, match.Length );
    }

    // Process embedded image objects
    protected void ProcessObjectLinkInfo( RichTextBoxBase textBox, String linkInfo, int index, int length )
    {
        // Split the component text string
        String stringValue = linkInfo;

        // Split the Image Reference
        String[] valuesArray = stringValue.Split( new char[] { '|' } );
        // The first '|' field is the image key, and any second field is a size specification in
        // percent.
        String imageName = valuesArray[0];

        // Lookup the image in the database
        Image image;
        if ( Images.TryGetValue( imageName, out image ) )
        {
            // Determine the size of the resultant image
            Size size = new Size( 0, 0 );
            // With no size field the box keeps AutoSize and a 0x0 size, so box.Size is left
            // untouched below.
            PictureBoxSizeMode sizeMode = PictureBoxSizeMode.AutoSize;

            if ( valuesArray.Length > 1 )
            {
                if ( valuesArray[1].Contains( ',' ) )
                {
                    // Stretch the image
                    String[] sizeSplit = valuesArray[1].Split( new char[] { ',' } );
                    // "w,h" stretches each axis separately. For example, "50,200" on a 100x40
                    // image gives a 50x80 image.
                    float wt = float.Parse( sizeSplit[0], NumberFormat ) / 100.0f;
                    float ht = float.Parse( sizeSplit[1], NumberFormat ) / 100.0f;

                    size = new Size( (int) Math.Round( image.Width * wt ), (int) Math.Round( image.Height * ht ) );
                    sizeMode = PictureBoxSizeMode.StretchImage;
                } else
                {
                    // Scale the image
                    float scale = float.Parse( valuesArray[1], NumberFormat ) / 100.0f;
                    size = new Size( (int) Math.Round( image.Width * scale ), (int) Math.Round( image.Height * scale ) );
                    sizeMode = PictureBoxSizeMode.Zoom;
                }
            }

            // Position the cursor
            textBox.SelectionStart = index;
            textBox.SelectionLength = 1;
            textBox.SelectedText = String.Empty;

            // Create a picture
            PictureBox box = new PictureBox();
            box.SizeMode = sizeMode;
            if ( !( size.IsEmpty ) )
                box.Size = size;
            box.Image = image;

            // Insert the image
            ControlHost.InsertControl( textBox, box, index, true );

            // Hide the digest string used by winhelp
            textBox.SelectionStart = index + 1;
            textBox.SelectionLength = length - 1;
            textBox.SelectionHidden = true;
        }
    }

    // Process Object Area Link Blocks
    protected void ProcessTopicLink( Match match )
    {
        // Grab the entire linkblock and split it
        String value = match.Groups[3].Value;

        // Split the component text string
        String[] valuesArray = value.Split( new char[] { '|' } );

        // Everything moved one
        int topicStart = match.Index + match.Length + 1;

        // Add to index of offsets
        List<LinkArea> areasList;
        if ( !ObjectAreas.TryGetValue( topicStart, out areasList ) )
            ObjectAreas[ topicStart ] = areasList = new List<LinkArea>();

        // Create a layout entry for each
        for ( int index = 0; index < valuesArray.Length - 2; index += 3 )
        {
            // Parse the allocation areas
            List<PointF> coords = new List<PointF>();
            String[] coordPair = valuesArray[ index + 2 ].Split( new char[] { ',' } );
            // The coordinates are read as x,y pairs. An odd final value is dropped.
            for ( int pair = 0; pair < coordPair.Length - 1; pair += 2 )
                coords.Add( new PointF( float.Parse( coordPair[ pair ], NumberFormat ), float.Parse( coordPair[ pair + 1 ], NumberFormat ) ) );

            // Determine the linktype
            String topicName = valuesArray[ index + 1 ];
            LinkKind linkType = LinkKind.Topic;
            // A leading '%' marks a topic and '^' marks an application. The marker is stripped
            // from the name, and a name with no marker defaults to Topic.
            if ( topicName.Length > 0 && ( topicName[0] == '%' || topicName[0] == '^' ) )
            {
                linkType = ( topicName[0] == '%' ) ? LinkKind.Topic : LinkKind.Application;
                topicName = topicName.Substring( 1 );
            }

            // Add the link area
            areasList.Add( new LinkArea { TooltipText = valuesArray[ index ], TopicName = topicName, Points = coords, LinkType = linkType } );
        }
    }

    protected void ProcessContextIdLink( Match match )
    {
        // Process a context ID style link
        String linkPrefix = match.Groups[1].Value;

        // The first capture group selects the kind. The "0" prefix marks a topic header and is
        // stored at the match start, while the plain kind is stored at the match end.
        if ( linkPrefix == StringDecoder.Decode( -1375318500 ) )
        {
            // Register the link as a plain topic
            SetupLink( match.Groups[2].Value, match.Groups[3].Value, match.Index + match.Length, false );
        } else if ( linkPrefix == StringDecoder.Decode( -1375318508 ) )
        {
            SetupNumericLink( match.Groups[2].Value, match.Groups[3].Value, match.Index, match.Index + match.Length - 1 );
        } else if ( linkPrefix == "0" )
        {
            // Register the link as a topic header
            SetupLink( match.Groups[2].Value, match.Groups[3].Value, match.Index, true );
        }
    }

    protected void SetupLink(String name, String hyperLink, int index, bool header)
    {
        // Seperate out the name of the first
        String linkValue = hyperLink;
        String[] valuesArray = linkValue.Split( new char[] { '|' } );

        HelpTopic linkRef = 
            new HelpTopic( name,    // Link reference name 
                valuesArray[ 0 ],   // Linked text
                index,              // Index of link
                header);            // Whether the link is a topic header

        // A repeated name or offset replaces the earlier topic in these maps, but keyword sets
        // keep the earlier object.
        TopicMap[ name ] = linkRef;
        TopicIndex[ index ] = linkRef;

        // Every '|' field after the first is a keyword for this topic.
        if ( valuesArray.Length > 1 )
            SetupLinkKeywords( linkRef, valuesArray.Skip( 1 ) );
    }

    protected void SetupNumericLink( String name, String hyperLink, int fromIndex, int toIndex )
    {
    }

    protected void SetupLinkKeywords( HelpTopic linkReference, IEnumerable<String> keyWords )
    {
        HashSet<HelpTopic> keySet;
        // Keywords that repeat for the same topic are absorbed by the HashSet.
        foreach ( String keyWord in keyWords )
        {
            // See if the hashset within the dictionary already exists
            if ( !KeywordTopics.TryGetValue( keyWord, out keySet ) )
            {
                keySet = new HashSet<HelpTopic>();
                KeywordTopics.Add( keyWord, keySet );
            }

            // Add the reference
            keySet.Add( linkReference );
        }
    }

    protected void ProcessProperties()
    {
        // Process the contents editor (if any)
        if ( Editor != null )
        {
            // The visible editor receives only the text between the RTF markers. It is processed
            // for links and pictures but not for areas.
            Editor.Rtf = TextEditor.GetRTF( RtfStartMarker, RtfEndMarker, true );
            ProcessTextbox( Editor, true, true, false, true );
            Editor.Select( 0, 0 );
        }

        // Process the topic treeview (if any)
        if ( Outline != null )
            UpdateTree( TextEditor.GetText( TextStartMarker, TextEndMarker, true ) );

        // Process
        ProcessTextbox( TextEditor, false, true, true, false );
        TextEditor.Select( 0, 0 );
    }

    #region Topic Tree Processing

    protected int GetLeadingTabs( String value )
    {
        int leadingTabs = 0;
        // This counts only the leading tab run and stops at the string end, so an all-tab line
        // returns its length.
        while ( leadingTabs < value.Length && value[ leadingTabs ] == '\t' )
            leadingTabs++;
        return leadingTabs;
    }

    protected void UpdateTree( String treeText )
    {
        TreeView tree = Outline;

        // Avoid showing temporary state of updates
        tree.BeginUpdate();

        try
        {
            // Update the node images on collapse
            Outline.AfterCollapse += AfterExpandCollapse;

            // Update the node images on expand
            Outline.AfterExpand += ( ( sender, args ) => { SetTreeViewNodeImages( args.Node ); } );

            // Use the outline images
            tree.ImageList = OutlineImages;

            // Check for empty string
            tree.Nodes.Clear();
            // Empty outline text leaves the tree cleared, with no nodes.
            if ( treeText.Length > 0 )
            {
                // Create the OutlineEntries
                List<OutlineEntry> outlineEntries = ParseOutlineLinks( treeText );

                // Fill the TreeView
                TreeNodeCollection appendNode = tree.Nodes;
                TreeNode parentNode = null;
                // lastEntryLevel holds the depth that the current appendNode collection receives.
                // Each added node raises it by one for its children.
                int lastEntryLevel = ( outlineEntries.Count > 0 ) ? outlineEntries[ 0 ].Depth : 0;

                // Fill each node
                foreach ( OutlineEntry entry in outlineEntries )
                {
                    // Can't append a node if none exist ... so we create
                    // a 'dummy' structural entries
                    while ( entry.Depth - 1 > lastEntryLevel )
                    {
                        parentNode = new TreeNode( String.Empty );
                        appendNode.Add( parentNode );
                        lastEntryLevel++;
                        appendNode = parentNode.Nodes;
                    }

                    // According to depth shift in the hierarchy
                    while ( entry.Depth < lastEntryLevel && parentNode != null )
                    {
                        lastEntryLevel--;

                        // Go up one level
                        if ( parentNode.Parent == null )
                        {
                            // Top node ... so create at top
                            appendNode = tree.Nodes;
                            parentNode = null;
                        } else
                        {
                            parentNode = parentNode.Parent;
                            appendNode = parentNode.Nodes;
                        }
                    }

                    // Create a new node within the current context
                    parentNode = new TreeNode( entry.Text );
                    parentNode.Tag = entry;
                    appendNode.Add( parentNode );
                    lastEntryLevel++;
                    appendNode = parentNode.Nodes;
                }

                // Apply the images to all nodes
                ExpandAllTreeNodes( tree.Nodes );
            }
        } finally
        {
            tree.EndUpdate();
        }
    }

    protected List<OutlineEntry> ParseOutlineLinks( String treeText )
    {
        // Empty lines are removed before counting, so "first" and "last" refer to non-empty lines.
        String[] lines = treeText.Split( new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries );
        List<OutlineEntry> links = new List<OutlineEntry> { };

        // Very first link and very last link are useless
        for ( int index = 1; index < lines.Length - 1; index++ )
        {
            String value = lines[ index ];
            int depth = GetLeadingTabs( value );

            // Default name and type
            LinkKind type;
            String name, strippedValue;

            // Regular item without link first
            if ( !( ProcessLinkText( value, out type, out name, out strippedValue ) ) )
                links.Add( new OutlineEntry( depth, value ) );
            else
                links.Add( new OutlineEntry( depth, strippedValue, name, type ) );
        }

        return links;
    }

    protected void SetTreeViewNodeImages( TreeNode node )
    {
        // Node based specification of icon to display
        String useImageKey = OutlineImageKeys[ ( (node.Nodes.Count > 0) ? ( 4 ) : ( 0 ) )
            | ( ( node.Tag != null && ( (OutlineEntry) node.Tag ).Name != null ) ? ( 2 ) : ( 0 ) )
            | ( ( node.IsExpanded ) ? ( 1 ) : ( 0 ) ) ];

        node.ImageKey = useImageKey;
        node.SelectedImageKey = useImageKey;
    }

    protected void ExpandAllTreeNodes( TreeNodeCollection node )
    {
        foreach ( TreeNode childNode in node )
        {
            SetTreeViewNodeImages( childNode );
            ExpandAllTreeNodes( childNode.Nodes );
        }
    }

    protected void AfterExpandCollapse( object sender, TreeViewEventArgs e )
    {
        SetTreeViewNodeImages( e.Node );
    }

    #endregion

    // Apply a filter to the topic
    public void FilterTopic( RichTextBoxBase textBox )
    {
        // Convert the tagged codes within the topic into links and pictures
        ProcessTextbox( textBox, true, false, false, true );
    }

    #region Topic Link Management

    public bool GetTopicStartLength( String topicName, out int start, out int length )
    {
        HelpTopic topicInfo;
        if ( TopicMap.TryGetValue( topicName, out topicInfo ) )
        {
            // Located
            start = topicInfo.Index;

            // Find topic
            int nextTopic = -1;
            foreach ( HelpTopic topic in TopicIndex.Values )
            {
                // Is the next topic at an index beyond the current one?
                if ( topic.Index > topicInfo.Index && topic.Header )
                {
                    // Found an index after this one
                    nextTopic = topic.Index;
                    break;
                }
            }

            // Compute length
            if ( nextTopic == -1 )
                length = TextEditor.TextLength - start;
            else
                length = nextTopic - start;

            return true;
        } else
        {
            start = -1;
            length = 0;
            return false;
        }
    }

    public Dictionary<HelpTopic, int> FindTopicsWithText( String value, RichTextBoxFinds flags )
    {
        // Find all instances
        List<int> r = TextEditor.SearchFor( value, flags );

        // Then locate topic for each
        Dictionary<HelpTopic, int> output = new Dictionary<HelpTopic, int>();
        HelpTopic activeTopic;
        int count;
        foreach ( int p in r )
        {
            TextEditor.Select( p, value.Length );
            if ( ( activeTopic = GetTopicAtIndex( p, true ) ) != null )
            {
                if ( output.TryGetValue( activeTopic, out count ) )
                    output[ activeTopic ] = count + 1;
                else
                    output[ activeTopic ] = 1;
            }
        }

        return output;
    }

    public String GetHelpRtf( int start, int length )
    {
        TextEditor.Select( start, length );
        return TextEditor.SelectedRtf;
    }

    public List<IndexEntry> SearchIndex( String searchText, bool sort, bool caseInsensitive )
    {
        List<IndexEntry> indexItems = new List<IndexEntry>();

        // Quote the string and match it at the start
        Regex indexSearchRegex = new Regex( String.Format( @"^{0}.*$", Regex.Escape( searchText ) ), ( caseInsensitive ? ( RegexOptions.IgnoreCase ) : ( RegexOptions.None ) ) );

        // Position to the correct point
        foreach ( KeyValuePair<String, HashSet<HelpTopic>> entry in KeywordTopics )
        {
            // A null or empty search text lists every keyword.
            if ( String.IsNullOrEmpty( searchText ) || indexSearchRegex.IsMatch( entry.Key ) )
            {
                // Keyword 1..N
                indexItems.Add( new KeywordEntry( entry.Key ) );

                foreach ( HelpTopic reference in entry.Value )
                    indexItems.Add( new KeywordTopicEntry( entry.Key, reference.Text, reference.Name ) );
            }
        }

        // Optionally sort
        if ( sort )
            indexItems.Sort( ( a, b ) => ( String.Compare( a.SortString, b.SortString ) ) );

        return indexItems;
    }

    #endregion

    #region Returned state methods
    // Returns the dictionary of starting indexes to topics
    public IDictionary<int, HelpTopic> TopicByIndex
    {
        get { return TopicIndex; }
    }

    // Returns the dictionary of topic names to topics
    public IDictionary<String, HelpTopic> TopicByName
    {
        get { return TopicMap; }
    }

    // Returns the dictionary of keyword (strings - actual not being quoted) to a set of topics
    public IDictionary<String, HashSet<HelpTopic>> TopicsByKeyword
    {
        get { return KeywordTopics; }
    }

    // Returns hotspot entries starting at a given offset
    public IDictionary<int, List<LinkArea>> ObjectLinkAreas
    {
        get { return ObjectAreas; }
    }

    // Get the selected outline link
    public OutlineEntry? GetSelectedOutlineLink()
    {
        if ( Outline != null && Outline.SelectedNode != null )
        {
            if ( Outline.SelectedNode.Tag == null )
                return null;
            return (OutlineEntry) Outline.SelectedNode.Tag;
        }
        else
            return null;
    }
    #endregion
}
