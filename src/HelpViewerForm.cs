/*
 * Shows help content in a Windows Forms window. The constructor hands the string or byte array to
 * HelpContent, which also fills the contents text box and the outline tree, and the form then
 * displays one header topic at a time in a highlightable rich text box. The contents, outline,
 * index, search and links tabs all lead to NavigateToTopic or ShowTopic. NavigateToTopic saves the
 * previous view as a NavigationState on the back stack, and the Back and Forward buttons move
 * snapshots between two stacks of at most 1000 entries. Application links, user closing and
 * unknown topic names are passed to event subscribers instead of being handled here.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;
using System.Windows.Forms;

internal sealed class HelpViewerForm : Form, IDisposable, HelpViewer {

    /// <summary>
    /// ShowTopic stores the header topic here, not the sub-topic that was asked for, so offsets
    /// inside the displayed text are relative to this topic's Index.
    /// </summary>
    protected HelpContent.HelpTopic CurrentTopic;

    /// <summary>
    /// Search highlight state that CaptureNavigationState saves, so Back and Forward can highlight
    /// the same search again.
    /// </summary>
    protected bool SearchHighlightActive;

    protected RichTextBoxFinds SearchOptions;

    /// <summary>
    /// Set during construction so the first successful or failed navigation is not pushed onto the
    /// back stack. NavigateToTopic clears it.
    /// </summary>
    protected bool StartupPending;

    protected HelpContent Document;

    private System.ComponentModel.IContainer components;

    private TableLayoutPanel mainLayout;

    private Button closeButton;

    private SplitContainer splitContainer;

    private RichTextBoxBase contentsTextBox;

    private TabControl tabControl;

    private TabPage contentsTab;

    private TabPage indexTab;

    private TabPage searchTab;

    private TableLayoutPanel indexLayout;

    private ListBox indexListBox;

    private Panel indexPanel;

    private TextBox indexTextBox;

    private Label indexLabel;

    private TableLayoutPanel searchLayout;

    private Panel searchPanel;

    private TextBox searchTextBox;

    private Label searchLabel;

    private ListView searchResultsListView;

    private ColumnHeader resultTopicColumn;

    private ColumnHeader resultCountColumn;

    private HighlightableTextBox topicTextBox;

    private FlowLayoutPanel toolbarPanel;

    private Button backButton;

    private Button forwardButton;

    private CheckBox matchCaseCheckBox;

    private CheckBox wholeWordCheckBox;

    private TabPage linksTab;

    private ListView linksListView;

    private ColumnHeader linkTopicColumn;

    private ColumnHeader linkNameColumn;

    private ColumnHeader linkTextColumn;

    private ColumnHeader linkReachableColumn;

    private ColumnHeader linkTypeColumn;

    private ToolTip linkToolTip;

    private ContextMenuStrip linksContextMenu;

    private ToolStripMenuItem copyUnreachableMenuItem;

    private TabPage outlineTab;

    private TreeView outlineTreeView;

    /// <summary>
    /// A click on an embedded object link is followed only when MouseDown stored a link in
    /// pressedLink and a link is still hovered at MouseUp. The pressed link is the one acted on.
    /// </summary>
    protected HelpContent.LinkArea? hoveredLink = null;

    protected HelpContent.LinkArea? pressedLink = null;

    protected string searchText = string.Empty;

    /// <summary>
    /// Snapshots taken before each navigation. Both stacks are trimmed from the bottom to 1000
    /// entries, so the oldest history is dropped first.
    /// </summary>
    protected Stack<NavigationState> backStack = new Stack<NavigationState>();

    protected Stack<NavigationState> forwardStack = new Stack<NavigationState>();

    /// <summary>
    /// A progressId of -1 shows no progress scope while the content loads.
    /// </summary>
    public HelpViewerForm( byte[] content , IDictionary<string , Image> images , int progressId ) {
        InitializeComponent( content , images , progressId );
    }

    public HelpViewerForm( string content , IDictionary<string , Image> images , int progressId ) {
        InitializeComponent( content , images , progressId );
    }

    /// <summary>
    /// Uses the current UI culture's fallback through CurrentCulture, because the culture is passed
    /// as null.
    /// </summary>
    public static IDictionary<string , Image> ResourceImagesToDictionary( Type resourceType ) {
        return ResourceImagesToDictionary( resourceType , null );
    }

    /// <summary>
    /// Uses reflection to find a static non-public property of type ResourceManager; if several
    /// match, the last one found wins. It reads that manager's resource set for the culture,
    /// creating it if needed and falling back to parent cultures, and keeps only the Image values,
    /// keyed by resource name. If no manager is found, the dictionary is empty.
    /// </summary>
    public static IDictionary<string , Image> ResourceImagesToDictionary( Type resourceType ,
      System.Globalization.CultureInfo culture ) {
        Dictionary<string , Image> images = new Dictionary<string , Image>();
        System.Reflection.PropertyInfo managerProperty = null;
        foreach( System.Reflection.PropertyInfo property in resourceType.GetProperties(
          System.Reflection.BindingFlags.Static |
            System.Reflection.BindingFlags.NonPublic ) )
            if( property.PropertyType == typeof( System.Resources.ResourceManager ) )
                managerProperty = property;
        if( managerProperty != null ) {
            System.Resources.ResourceManager manager = managerProperty.GetValue( resourceType , null ) as
              System.Resources.ResourceManager;
            if( manager != null ) {
                if( culture == null )
                    culture = System.Globalization.CultureInfo.CurrentCulture;
                System.Resources.ResourceSet resourceSet = manager.GetResourceSet( culture , true , true );
                if( resourceSet != null )
                    foreach( System.Collections.DictionaryEntry entry in resourceSet ) {
                        string key = entry.Key.ToString();
                        object value = entry.Value;
                        if( value is Image )
                            images[key] = ( Image ) value;
                    }
            }
        }

        return images;
    }

    #region AppLinkClicked

    private AppLinkClickedHandler appLinkClicked;

    /// <summary>
    /// Add and remove lock on the form so subscriptions from other threads don't lose handlers.
    /// Raising the event does not take the lock.
    /// </summary>
    public event AppLinkClickedHandler AppLinkClicked {
        add {
            lock( this )
                appLinkClicked += value;
        }

        remove {
            lock( this )
                appLinkClicked -= value;
        }
    }

    /// <summary>
    /// Does nothing when nobody subscribes, so application links are silently ignored without a
    /// host handler.
    /// </summary>
    protected void OnAppLinkClicked( AppLinkEventArgs args ) {
        if( appLinkClicked != null )
            appLinkClicked( this , args );
    }

    #endregion

    #region HelpViewerClosing

    private HelpViewerClosingHandler helpViewerClosing;

    public event HelpViewerClosingHandler HelpViewerClosing {
        add {
            lock( this )
                helpViewerClosing += value;
        }

        remove {
            lock( this )
                helpViewerClosing -= value;
        }
    }

    protected void OnHelpViewerClosing( CancelArgs args ) {
        if( helpViewerClosing != null )
            helpViewerClosing( this , args );
    }

    #endregion

    #region TopicNotFound

    private TopicNotFoundHandler topicNotFound;

    public event TopicNotFoundHandler TopicNotFound {
        add {
            lock( this )
                topicNotFound += value;
        }

        remove {
            lock( this )
                topicNotFound -= value;
        }
    }

    protected void OnTopicNotFound( TopicEventArgs args ) {
        if( topicNotFound != null )
            topicNotFound( this , args );
    }

    #endregion

    /// <summary>
    /// Navigating to "" usually fails the name lookup. Because no topic is shown yet, ShowTopic
    /// then opens the first topic by index, with StartupPending still set, so no history entry is
    /// made. No TopicNotFound is raised because the name is empty.
    /// </summary>
    protected override void OnShown( EventArgs e ) {
        if( Document.TopicByIndex.Count > 0 && StartupPending )
            NavigateToTopic( "" );
        base.OnShown( e );
    }

    /// <summary>
    /// Subscribers can cancel only closes the user starts. Closes started by code or by the system
    /// always go ahead.
    /// </summary>
    protected override void OnFormClosing( FormClosingEventArgs e ) {
        if( e.CloseReason == CloseReason.UserClosing ) {
            CancelArgs args = new CancelArgs();
            OnHelpViewerClosing( args );
            e.Cancel = args.Cancel;
        }
        base.OnFormClosing( e );
    }

    private NavigationState CaptureNavigationState() {
        return new NavigationState( CurrentTopic , topicTextBox.GetFirstVisibleCharIndex() ,
          topicTextBox.SelectionStart , topicTextBox.SelectionLength , searchText , SearchOptions , SearchHighlightActive );
    }

    /// <summary>
    /// The first visible index is negated because ShowTopic passes character positions to
    /// SetFirstVisible as negative values, as the search and links-list paths also do. A snapshot
    /// taken with no topic restores with an empty name and falls back to the first topic.
    /// </summary>
    private void RestoreNavigationState( NavigationState state ) {
        ShowTopic( state.Valid ? state.SelectedTopic.Name : string.Empty , state.SearchText ,
          state.SearchFindOptions , state.SearchHighlight ,
          -state.FirstVisibleCharIndex , state.SelectionStart , state.SelectionLength );
    }

    /// <summary>
    /// The controls must exist first, because HelpContent fills contentsTextBox and
    /// outlineTreeView. Content that is neither a string nor a byte[] throws
    /// InvalidOperationException. Setting LinksVisible to false removes the links tab, which the
    /// designer code adds, so the links list is built only when the tab is shown. The progress
    /// scope is closed even if loading throws.
    /// </summary>
    private void InitializeComponent( object content ,
      IDictionary<string , Image> images , int progressId ) {
        ProgressScope progress = null;
        if( progressId != -1 )
            progress = new ProgressScope( progressId );
        try {
            InitializeComponent();
            if( content is string )
                Document = new HelpContent( ( string ) content , images , contentsTextBox , outlineTreeView );
            else if( content is byte[] )
                Document = new HelpContent( ( byte[] ) content , images , contentsTextBox , outlineTreeView );
            else
                throw new System.InvalidOperationException();
            searchResultsListView.ListViewItemSorter = new ListItemSorter();
            topicTextBox.HighlightPen = new Pen( Color.FromArgb( 128 , Color.Blue ) , 4 );
            StartupPending = true;
            UpdateIndexList();
            LinksVisible = false;
            UpdateNavigationButtons();
        } finally {
            if( progress != null )
                progress.Close();
        }
    }

    /// <summary>
    /// The tooltip is set only when its text differs from what is already shown for this link.
    /// </summary>
    private void SetHoveredLink( HelpContent.LinkArea? link , GraphicsPath path ) {
        hoveredLink = link;
        if( link.HasValue ) {
            topicTextBox.Cursor = Cursors.Hand;
            topicTextBox.Highlight = path;
            if( linkToolTip.GetToolTip( topicTextBox ) != link.Value.TooltipText )
                linkToolTip.SetToolTip( topicTextBox , link.Value.TooltipText );
        } else {
            hoveredLink = link;
            topicTextBox.Cursor = Cursors.Default;
            topicTextBox.Highlight = null;
            linkToolTip.SetToolTip( topicTextBox , null );
        }
    }

    /// <summary>
    /// Highlights the current topic directly on the text box and does not update searchText or
    /// SearchHighlightActive. Those are set only through HighlightSearch when a result is opened.
    /// Topics with empty Text are left out, and ListItemSorter orders rows by match count, highest
    /// first, then by title.
    /// </summary>
    private void UpdateSearchResults() {
        searchResultsListView.BeginUpdate();
        try {
            RichTextBoxFinds options = GetSearchOptions();
            int start , length;
            topicTextBox.HighlightSearch( searchTextBox.Text , options , out start , out length );
            Dictionary<HelpContent.HelpTopic , int> found = Document.FindTopicsWithText( searchTextBox.Text , options );
            searchResultsListView.Items.Clear();
            foreach( KeyValuePair<HelpContent.HelpTopic , int> pair in found ) {
                if( pair.Key.Text.Length > 0 ) {
                    ListViewItem item = new ListViewItem( new string[] { pair.Key.Text , pair.Value.ToString() } );
                    item.Tag = pair.Key;
                    searchResultsListView.Items.Add( item );
                }
            }
            ListViewExtensions.AutoSizeColumns( searchResultsListView );
            searchResultsListView.Sort();
        } finally {
            searchResultsListView.EndUpdate();
        }
    }

    private void ClearSearchHighlight() {
        searchText = string.Empty;
        SearchHighlightActive = false;
    }

    /// <summary>
    /// Records the search before highlighting, so CaptureNavigationState can later save it. The out
    /// values give the position of the match in the topic text.
    /// </summary>
    private void HighlightSearch( string text , RichTextBoxFinds options , out int start , out int length ) {
        searchText = text;
        SearchHighlightActive = true;
        SearchOptions = options;
        topicTextBox.HighlightSearch( text , options , out start , out length );
    }

    private void UpdateIndexList() {
        indexListBox.BeginUpdate();
        try {
            List<HelpContent.IndexEntry> entries = Document.SearchIndex( indexTextBox.Text , true , true );
            indexListBox.Items.Clear();
            foreach( HelpContent.IndexEntry entry in entries )
                indexListBox.Items.Add( entry );
        } finally {
            indexListBox.EndUpdate();
        }
    }

    private void UpdateNavigationButtons() {
        backButton.Enabled = backStack.Count > 0;
        forwardButton.Enabled = forwardStack.Count > 0;
    }

    /// <summary>
    /// When ProcessLinkText cannot parse the text, it is treated as a URL and opened externally.
    /// Parsed links of any kind other than Application or Topic are ignored.
    /// </summary>
    private void ActivateLink( string linkText ) {
        HelpContent.LinkKind kind;
        string name , text;
        if( Document.ProcessLinkText( linkText , out kind , out name , out text ) ) {
            switch( kind ) {
                case HelpContent.LinkKind.Application:
                    OnAppLinkClicked( new AppLinkEventArgs( name , text , CurrentTopic.Name , CurrentTopic.Text ) );
                    return;
                case HelpContent.LinkKind.Topic:
                    NavigateToTopic( name );
                    return;
                default:
                    return;
            }
        }
        ActivateURL( linkText );
    }

    /// <summary>
    /// Sort order: unreachable links before reachable ones (0 - 1 = -1 puts x first), then links
    /// outside any topic, then by topic name, then by link name. Links in the same topic object are
    /// compared by name only.
    /// </summary>
    private void UpdateLinksList() {
        List<HelpContent.HelpLink> links = new List<HelpContent.HelpLink>( Document.FindAllLinks( false ) );
        links.Sort( delegate( HelpContent.HelpLink x , HelpContent.HelpLink y ) {
            int result = ( x.Reachable ? 1 : 0 ) - ( y.Reachable ? 1 : 0 );
            if( result == 0 && !ReferenceEquals( x.ContainedTopic , y.ContainedTopic ) ) {
                if( x.ContainedTopic == null && y.ContainedTopic != null )
                    return -1;
                if( x.ContainedTopic != null && y.ContainedTopic == null )
                    return 1;
                return string.Compare( x.ContainedTopic.Name , y.ContainedTopic.Name );
            }
            if( result == 0 )
                return string.Compare( x.LinkName , y.LinkName );
            return result;
        } );
        linksListView.BeginUpdate();
        try {
            linksListView.Items.Clear();
            foreach( HelpContent.HelpLink link in links ) {
                ListViewItem item = new ListViewItem( new string[] {
                    link.Reachable ? StringDecoder.Decode( -1375307017 ) : StringDecoder.Decode( -1375308774 ) ,
                    link.LinkType.ToString() ,
                    link.ContainedTopic != null ? link.ContainedTopic.Name : StringDecoder.Decode( -1375320490 ) ,
                    link.LinkName ,
                    link.LinkText } );
                item.Tag = link;
                linksListView.Items.Add( item );
            }
            ListViewExtensions.AutoSizeColumns( linksListView );
        } finally {
            linksListView.EndUpdate();
        }
    }

    /// <summary>
    /// firstVisible of int.MinValue means no scrolling, and selectionStart of -1 means no
    /// selection. The RTF is reloaded, and the old highlight cleared, only when the topic changes.
    /// A call for the same topic only re-highlights, selects and scrolls. If the name is unknown
    /// and nothing is shown yet, it opens the first topic instead but still returns false.
    /// </summary>
    private bool ShowTopic( string topicName , string search , RichTextBoxFinds findOptions , bool highlight ,
      int firstVisible , int selectionStart , int selectionLength ) {
        int start;
        int length;
        HelpContent.HelpTopic topic;
        if( !Document.TopicByName.TryGetValue( topicName , out topic ) ) {
            if( CurrentTopic == null && Document.TopicByIndex.Count > 0 )
                NavigateToTopic( Document.TopicByIndex.First().Value.Name );
            return false;
        }
        HelpContent.HelpTopic header;
        // A sub-topic is shown through its header. For example, a topic at Index 12 under a header
        // at Index 10 gives firstVisible = -(12 - 10 + 1) = -3.
        if( topic != null && !topic.Header ) {
            header = Document.GetTopicAtIndex( topic.Index , true );
            if( header == null )
                return false;
            topicName = header.Name;
            firstVisible = -( topic.Index - header.Index + 1 );
            topic = header;
        }
        if( Document.GetTopicStartLength( topicName , out start , out length ) ) {
            try {
                bool changed = !ReferenceEquals( topic , CurrentTopic );
                CurrentTopic = topic;
                topicTextBox.BeginFormattingUpdate();
                try {
                    if( changed ) {
                        ClearSearchHighlight();
                        topicTextBox.ScrollToLine( 0 , false );
                        topicTextBox.Rtf = Document.GetHelpRtf( start , length );
                    }
                    // The found match replaces the selection arguments, and the view scrolls to
                    // the match's start.
                    if( highlight ) {
                        HighlightSearch( search , findOptions , out selectionStart , out selectionLength );
                        firstVisible = -selectionStart;
                    }
                    SetHoveredLink( null , null );
                    // FilterTopic runs only after fresh RTF is loaded, while formatting updates
                    // are still suspended.
                    if( changed )
                        Document.FilterTopic( topicTextBox );
                } finally {
                    topicTextBox.EndFormattingUpdate();
                }
            } finally {
                // Focus, selection and scrolling run in finally, so they happen even if loading or
                // formatting the RTF throws.
                if( !topicTextBox.Focused )
                    topicTextBox.Focus();
                if( selectionStart != -1 )
                    topicTextBox.Select( selectionStart , selectionLength );
                if( firstVisible != int.MinValue )
                    topicTextBox.SetFirstVisible( firstVisible , selectionStart != -1 );
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Both boxes checked give WholeWord | MatchCase; neither checked gives None.
    /// </summary>
    private RichTextBoxFinds GetSearchOptions() {
        return ( wholeWordCheckBox.Checked ? RichTextBoxFinds.WholeWord : RichTextBoxFinds.None )
          | ( matchCaseCheckBox.Checked ? RichTextBoxFinds.MatchCase : RichTextBoxFinds.None );
    }

    private void SearchOption_CheckedChanged( object sender , EventArgs e ) {
        UpdateSearchResults();
    }

    private void IndexTextBox_TextChanged( object sender , EventArgs e ) {
        UpdateIndexList();
    }

    private void SearchTextBox_TextChanged( object sender , EventArgs e ) {
        UpdateSearchResults();
    }

    /// <summary>
    /// Highlight is true, so HighlightSearch replaces the 0 and -1 arguments with the first match's
    /// position.
    /// </summary>
    private void SearchResults_ItemActivate( object sender , EventArgs e ) {
        if( searchResultsListView.FocusedItem != null )
            ShowTopic( ( ( HelpContent.HelpTopic ) searchResultsListView.FocusedItem.Tag ).Name , searchTextBox.Text ,
              GetSearchOptions() ,
                true , 0 , -1 , -1 );
    }

    private void CloseButton_Click( object sender , EventArgs e ) {
        Close();
    }

    /// <summary>
    /// Width and Height are reduced by one because DrawRectangle draws one pixel beyond them.
    /// Without this the right and bottom edges would fall outside the client area.
    /// </summary>
    private void Panel_Paint( object sender , PaintEventArgs e ) {
        Rectangle r = ( ( Control ) sender ).ClientRectangle;
        r.Width -= 1;
        r.Height -= 1;
        e.Graphics.DrawRectangle( SystemPens.ControlDark , r );
    }

    private void TextBox_LinkClicked( object sender , LinkClickedEventArgs e ) {
        ActivateLink( e.LinkText );
    }

    private void TopicTextBox_ObjectMouseOff( object sender , EventArgs e ) {
        SetHoveredLink( null , null );
    }

    /// <summary>
    /// Link areas are keyed by position in the whole document. The object's offset inside the topic
    /// box is added to CurrentTopic.Index, so an object at offset 5 in a topic at Index 200 is
    /// looked up at 205.
    /// </summary>
    private void TopicTextBox_ObjectMouseMove( object sender , MouseEventArgs e ) {
        List<HelpContent.LinkArea> areas;
        if( Document.ObjectLinkAreas.TryGetValue( topicTextBox.ObjectCharIndex + CurrentTopic.Index , out areas ) ) {
            GraphicsPath path;
            SetHoveredLink( Document.FindLinkFor( areas , topicTextBox.ObjectRectangle , e.Location , out path ) , path );
        } else {
            SetHoveredLink( null , null );
        }
    }

    /// <summary>
    /// Unreachable links are copied once per LinkName. The first one in the list's current sorted
    /// order is kept. Nothing is copied when there are none.
    /// </summary>
    private void CopyUnreachableMenuItem_Click( object sender , EventArgs e ) {
        HashSet<string> seen = new HashSet<string>();
        StringBuilder text = new StringBuilder();
        foreach( ListViewItem item in linksListView.Items ) {
            HelpContent.HelpLink link = ( HelpContent.HelpLink ) item.Tag;
            if( !link.Reachable && !seen.Contains( link.LinkName ) ) {
                seen.Add( link.LinkName );
                text.AppendLine( link.ToString() );
            }
        }
        if( text.Length > 0 )
            Clipboard.SetText( text.ToString() );
    }

    /// <summary>
    /// Follows the link captured at MouseDown. Topic links navigate; any other kind is raised as an
    /// application link, using TopicName as the name and the tooltip text as the text.
    /// </summary>
    private void TopicTextBox_MouseUp( object sender , MouseEventArgs e ) {
        if( e.Button == MouseButtons.Left && hoveredLink.HasValue && pressedLink.HasValue ) {
            hoveredLink = pressedLink;
            if( hoveredLink.Value.LinkType == HelpContent.LinkKind.Topic ) {
                NavigateToTopic( hoveredLink.Value.TopicName );
            } else {
                topicTextBox.Highlight = null;
                OnAppLinkClicked( new AppLinkEventArgs( hoveredLink.Value.TopicName , hoveredLink.Value.TooltipText ,
                  CurrentTopic.Name , CurrentTopic.Text ) );
            }
        }
    }

    /// <summary>
    /// Acts only on a node with no children or one that is already expanded. Application entries
    /// are raised to subscribers, and every other link kind navigates to a topic.
    /// </summary>
    private void OutlineTreeView_DoubleClick( object sender , EventArgs e ) {
        if( outlineTreeView.SelectedNode != null ) {
            if( outlineTreeView.SelectedNode.IsExpanded || outlineTreeView.SelectedNode.Nodes.Count ==
              0 ) {
                HelpContent.OutlineEntry? entry = Document.GetSelectedOutlineLink();
                if( entry.HasValue && entry.Value.LinkType != HelpContent.LinkKind.None ) {
                    if( entry.Value.LinkType == HelpContent.LinkKind.Application ) {
                        OnAppLinkClicked( new AppLinkEventArgs( entry.Value.Name , entry.Value.Text , CurrentTopic.Name ,
                          CurrentTopic.Text ) );
                    } else {
                        NavigateToTopic( entry.Value.Name );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Any exception from Process.Start is caught, and one of two messages is shown depending on
    /// the URL's prefix. The method then returns false.
    /// </summary>
    public bool ActivateURL( string url ) {
        try {
            System.Diagnostics.Process.Start( url );
            return true;
        } catch( System.Exception ) {
            if( url.StartsWith( StringDecoder.Decode( -1375320478 ) ) ) {
                MessageBox.Show( StringDecoder.Decode( -1375320464 ) , StringDecoder.Decode( -1375320370 ) ,
                  MessageBoxButtons.OK , MessageBoxIcon.Hand );
            } else {
                MessageBox.Show( StringDecoder.Decode( -1375320340 ) , StringDecoder.Decode( -1375320287 ) ,
                  MessageBoxButtons.OK , MessageBoxIcon.Hand );
            }
        }
        return false;
    }

    /// <summary>
    /// The state is captured before ShowTopic changes the view. History is pushed only after
    /// startup, on success, and when a topic is shown. A new navigation clears the forward stack.
    /// An unknown non-empty name raises TopicNotFound, and a failed call also ends the startup
    /// phase.
    /// </summary>
    public bool NavigateToTopic( string topicName ) {
        NavigationState previous = CaptureNavigationState();
        bool found = ShowTopic( topicName , null , RichTextBoxFinds.None , false , 0 , -1 , -1 );
        if( !StartupPending && found ) {
            if( CurrentTopic != null ) {
                backStack.Push( previous );
                if( backStack.Count > 1000 )
                    backStack.RemoveBottom( backStack.Count - 1000 );
                forwardStack.Clear();
            }
        } else {
            StartupPending = false;
        }
        UpdateNavigationButtons();
        if( !found && !string.IsNullOrEmpty( topicName ) )
            OnTopicNotFound( new TopicEventArgs( topicName ) );
        return found;
    }

    /// <summary>
    /// Showing the tab rebuilds the links list every time. Setting the current value does nothing.
    /// </summary>
    public bool LinksVisible {
        get { return tabControl.TabPages.Contains( linksTab ); }

        set {
            if( LinksVisible != value ) {
                if( value ) {
                    tabControl.TabPages.Add( linksTab );
                    UpdateLinksList();
                } else {
                    tabControl.TabPages.Remove( linksTab );
                }
            }
        }
    }

    protected override void Dispose( bool disposing ) {
        if( disposing && components != null )
            components.Dispose();
        base.Dispose( disposing );
    }

    /// <summary>
    /// Builds the controls with layout suspended. The tab change handler uses indices in the order
    /// the tabs are added: 0 contents, 2 index, 3 search. In the index list, only KeywordTopicEntry
    /// items navigate. Activating a link inside a topic shows that topic, scrolled to and selecting
    /// the link at its offset from the topic's Index. Activating a link outside a topic selects it
    /// in the contents tab. Back and Forward each push the current state onto the opposite stack
    /// before restoring.
    /// </summary>
    private void InitializeComponent() {
        components = new System.ComponentModel.Container();
        mainLayout = new TableLayoutPanel();
        splitContainer = new SplitContainer();
        tabControl = new TabControl();
        contentsTab = new TabPage();
        contentsTextBox = new RichTextBoxBase();
        outlineTab = new TabPage();
        outlineTreeView = new TreeView();
        indexTab = new TabPage();
        indexLayout = new TableLayoutPanel();
        indexListBox = new ListBox();
        indexPanel = new Panel();
        indexTextBox = new TextBox();
        indexLabel = new Label();
        searchTab = new TabPage();
        searchLayout = new TableLayoutPanel();
        searchPanel = new Panel();
        matchCaseCheckBox = new CheckBox();
        wholeWordCheckBox = new CheckBox();
        searchTextBox = new TextBox();
        searchLabel = new Label();
        searchResultsListView = new ListView();
        resultTopicColumn = new ColumnHeader();
        resultCountColumn = new ColumnHeader();
        linksTab = new TabPage();
        linksListView = new ListView();
        linkReachableColumn = new ColumnHeader();
        linkTypeColumn = new ColumnHeader();
        linkTopicColumn = new ColumnHeader();
        linkNameColumn = new ColumnHeader();
        linkTextColumn = new ColumnHeader();
        linksContextMenu = new ContextMenuStrip( components );
        copyUnreachableMenuItem = new ToolStripMenuItem();
        topicTextBox = new HighlightableTextBox();
        toolbarPanel = new FlowLayoutPanel();
        backButton = new Button();
        forwardButton = new Button();
        closeButton = new Button();
        linkToolTip = new ToolTip( components );
        mainLayout.SuspendLayout();
        splitContainer.Panel1.SuspendLayout();
        splitContainer.Panel2.SuspendLayout();
        splitContainer.SuspendLayout();
        tabControl.SuspendLayout();
        contentsTab.SuspendLayout();
        outlineTab.SuspendLayout();
        indexTab.SuspendLayout();
        indexLayout.SuspendLayout();
        indexPanel.SuspendLayout();
        searchTab.SuspendLayout();
        searchLayout.SuspendLayout();
        searchPanel.SuspendLayout();
        linksTab.SuspendLayout();
        linksContextMenu.SuspendLayout();
        toolbarPanel.SuspendLayout();
        SuspendLayout();
        mainLayout.ColumnCount = 1;
        mainLayout.ColumnStyles.Add( new ColumnStyle( SizeType.Percent , 100F ) );
        mainLayout.Controls.Add( splitContainer , 0 , 1 );
        mainLayout.Controls.Add( toolbarPanel , 0 , 0 );
        mainLayout.Dock = DockStyle.Fill;
        mainLayout.Location = new Point( 0 , 0 );
        mainLayout.Name = StringDecoder.Decode( -1375306095 );
        mainLayout.RowCount = 3;
        mainLayout.RowStyles.Add( new RowStyle() );
        mainLayout.RowStyles.Add( new RowStyle( SizeType.Percent , 100F ) );
        mainLayout.RowStyles.Add( new RowStyle() );
        mainLayout.Size = new Size( 1022 , 673 );
        mainLayout.TabIndex = 0;
        mainLayout.TabStop = true;
        splitContainer.Dock = DockStyle.Fill;
        splitContainer.Location = new Point( 3 , 38 );
        splitContainer.Name = StringDecoder.Decode( -1375323198 );
        splitContainer.Panel1.BackColor = SystemColors.Control;
        splitContainer.Panel1.Controls.Add( tabControl );
        splitContainer.Panel2.BackColor = SystemColors.ControlLightLight;
        splitContainer.Panel2.Controls.Add( topicTextBox );
        splitContainer.Panel2.Padding = new Padding( 10 );
        splitContainer.Panel2.Paint += new PaintEventHandler( Panel_Paint );
        splitContainer.Size = new Size( 1016 , 632 );
        splitContainer.SplitterDistance = 337;
        splitContainer.TabIndex = 2;
        tabControl.Controls.Add( contentsTab );
        tabControl.Controls.Add( outlineTab );
        tabControl.Controls.Add( indexTab );
        tabControl.Controls.Add( searchTab );
        tabControl.Controls.Add( linksTab );
        tabControl.Dock = DockStyle.Fill;
        tabControl.Location = new Point( 0 , 0 );
        tabControl.Name = StringDecoder.Decode( -1375322301 );
        tabControl.SelectedIndex = 0;
        tabControl.Size = new Size( 337 , 632 );
        tabControl.TabIndex = 0;
        tabControl.SelectedIndexChanged += new EventHandler(
          delegate( object sender , EventArgs e ) {
              switch( tabControl.SelectedIndex ) {
                  case 0:
                      contentsTextBox.Focus();
                      break;
                  case 2:
                      indexTextBox.SelectAll();
                      indexTextBox.Focus();
                      break;
                  case 3:
                      searchTextBox.SelectAll();
                      searchTextBox.Focus();
                      break;
              }
          } );
        contentsTab.BackColor = SystemColors.ControlLightLight;
        contentsTab.Controls.Add( contentsTextBox );
        contentsTab.Location = new Point( 4 , 22 );
        contentsTab.Name = StringDecoder.Decode( -1375320244 );
        contentsTab.Padding = new Padding( 10 );
        contentsTab.Size = new Size( 329 , 606 );
        contentsTab.TabIndex = 0;
        contentsTab.Text = StringDecoder.Decode( -1375320227 );
        contentsTab.UseVisualStyleBackColor = true;
        contentsTab.Paint += new PaintEventHandler( Panel_Paint );
        contentsTextBox.BackColor = SystemColors.ControlLightLight;
        contentsTextBox.BorderStyle = BorderStyle.None;
        contentsTextBox.Cursor = Cursors.Arrow;
        contentsTextBox.Dock = DockStyle.Fill;
        contentsTextBox.Location = new Point( 10 , 10 );
        contentsTextBox.Name = StringDecoder.Decode( -1375320212 );
        contentsTextBox.ReadOnly = true;
        contentsTextBox.ScrollBars = RichTextBoxScrollBars.ForcedVertical;
        contentsTextBox.ScrollPos = new Point( 0 , 0 );
        contentsTextBox.SelectionHidden = false;
        contentsTextBox.SelectionLinked = false;
        contentsTextBox.Size = new Size( 309 , 586 );
        contentsTextBox.TabIndex = 0;
        contentsTextBox.Text = string.Empty;
        contentsTextBox.WordWrap = false;
        contentsTextBox.LinkClicked += new LinkClickedEventHandler( TextBox_LinkClicked );
        outlineTab.Controls.Add( outlineTreeView );
        outlineTab.Location = new Point( 4 , 22 );
        outlineTab.Name = StringDecoder.Decode( -1375320196 );
        outlineTab.Padding = new Padding( 3 );
        outlineTab.Size = new Size( 329 , 606 );
        outlineTab.TabIndex = 4;
        outlineTab.Text = StringDecoder.Decode( -1375320180 );
        outlineTab.UseVisualStyleBackColor = true;
        outlineTreeView.Dock = DockStyle.Fill;
        outlineTreeView.Location = new Point( 3 , 3 );
        outlineTreeView.Name = StringDecoder.Decode( -1375320166 );
        outlineTreeView.Size = new Size( 323 , 600 );
        outlineTreeView.TabIndex = 0;
        outlineTreeView.DoubleClick += new EventHandler( OutlineTreeView_DoubleClick );
        indexTab.BackColor = Color.Transparent;
        indexTab.Controls.Add( indexLayout );
        indexTab.Location = new Point( 4 , 22 );
        indexTab.Name = StringDecoder.Decode( -1375320150 );
        indexTab.Padding = new Padding( 3 );
        indexTab.Size = new Size( 329 , 606 );
        indexTab.TabIndex = 1;
        indexTab.Text = StringDecoder.Decode( -1375320136 );
        indexTab.UseVisualStyleBackColor = true;
        indexLayout.ColumnCount = 1;
        indexLayout.ColumnStyles.Add( new ColumnStyle( SizeType.Percent , 100F ) );
        indexLayout.Controls.Add( indexListBox , 0 , 1 );
        indexLayout.Controls.Add( indexPanel , 0 , 0 );
        indexLayout.Dock = DockStyle.Fill;
        indexLayout.Location = new Point( 3 , 3 );
        indexLayout.Name = StringDecoder.Decode( -1375320140 );
        indexLayout.RowCount = 2;
        indexLayout.RowStyles.Add( new RowStyle( SizeType.Absolute , 35F ) );
        indexLayout.RowStyles.Add( new RowStyle( SizeType.Percent , 100F ) );
        indexLayout.Size = new Size( 323 , 600 );
        indexLayout.TabIndex = 0;
        indexListBox.BackColor = SystemColors.Window;
        indexListBox.Dock = DockStyle.Fill;
        indexListBox.FormattingEnabled = true;
        indexListBox.Location = new Point( 3 , 38 );
        indexListBox.Name = StringDecoder.Decode( -1375320125 );
        indexListBox.Size = new Size( 317 , 550 );
        indexListBox.TabIndex = 1;
        indexListBox.DoubleClick += new EventHandler(
          delegate( object sender , EventArgs e ) {
              if( indexListBox.SelectedItem != null ) {
                  HelpContent.KeywordTopicEntry entry = indexListBox.SelectedItem as HelpContent.KeywordTopicEntry;
                  if( entry != null )
                      NavigateToTopic( entry.TopicName );
              }
          } );
        indexPanel.BackColor = SystemColors.Control;
        indexPanel.Controls.Add( indexTextBox );
        indexPanel.Controls.Add( indexLabel );
        indexPanel.Dock = DockStyle.Fill;
        indexPanel.Location = new Point( 3 , 3 );
        indexPanel.Name = StringDecoder.Decode( -1375320111 );
        indexPanel.Size = new Size( 317 , 29 );
        indexPanel.TabIndex = 0;
        indexTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        indexTextBox.Location = new Point( 56 , 4 );
        indexTextBox.Name = StringDecoder.Decode( -1375320090 );
        indexTextBox.Size = new Size( 258 , 20 );
        indexTextBox.TabIndex = 1;
        indexTextBox.TextChanged += new EventHandler( IndexTextBox_TextChanged );
        indexLabel.AutoSize = true;
        indexLabel.Location = new Point( 8 , 8 );
        indexLabel.Name = StringDecoder.Decode( -1375321078 );
        indexLabel.Size = new Size( 41 , 13 );
        indexLabel.TabIndex = 0;
        indexLabel.Text = StringDecoder.Decode( -1375321057 );
        searchTab.BackColor = Color.Transparent;
        searchTab.Controls.Add( searchLayout );
        searchTab.Location = new Point( 4 , 22 );
        searchTab.Name = StringDecoder.Decode( -1375321044 );
        searchTab.Padding = new Padding( 3 );
        searchTab.Size = new Size( 329 , 606 );
        searchTab.TabIndex = 2;
        searchTab.Text = StringDecoder.Decode( -1375321057 );
        searchTab.UseVisualStyleBackColor = true;
        searchLayout.ColumnCount = 1;
        searchLayout.ColumnStyles.Add( new ColumnStyle( SizeType.Percent , 100F ) );
        searchLayout.Controls.Add( searchPanel , 0 , 0 );
        searchLayout.Controls.Add( searchResultsListView , 0 , 1 );
        searchLayout.Dock = DockStyle.Fill;
        searchLayout.Location = new Point( 3 , 3 );
        searchLayout.Name = StringDecoder.Decode( -1375321029 );
        searchLayout.RowCount = 2;
        searchLayout.RowStyles.Add( new RowStyle( SizeType.Absolute , 70F ) );
        searchLayout.RowStyles.Add( new RowStyle( SizeType.Percent , 100F ) );
        searchLayout.Size = new Size( 323 , 600 );
        searchLayout.TabIndex = 0;
        searchPanel.BackColor = SystemColors.Control;
        searchPanel.Controls.Add( matchCaseCheckBox );
        searchPanel.Controls.Add( wholeWordCheckBox );
        searchPanel.Controls.Add( searchTextBox );
        searchPanel.Controls.Add( searchLabel );
        searchPanel.Dock = DockStyle.Fill;
        searchPanel.Location = new Point( 3 , 3 );
        searchPanel.Name = StringDecoder.Decode( -1375321013 );
        searchPanel.Size = new Size( 317 , 64 );
        searchPanel.TabIndex = 0;
        matchCaseCheckBox.AutoSize = true;
        matchCaseCheckBox.Location = new Point( 160 , 35 );
        matchCaseCheckBox.Name = StringDecoder.Decode( -1375320994 );
        matchCaseCheckBox.Size = new Size( 96 , 17 );
        matchCaseCheckBox.TabIndex = 3;
        matchCaseCheckBox.Text = StringDecoder.Decode( -1375320966 );
        matchCaseCheckBox.UseVisualStyleBackColor = true;
        matchCaseCheckBox.CheckedChanged += new EventHandler( SearchOption_CheckedChanged );
        wholeWordCheckBox.AutoSize = true;
        wholeWordCheckBox.Location = new Point( 56 , 35 );
        wholeWordCheckBox.Name = StringDecoder.Decode( -1375320945 );
        wholeWordCheckBox.Size = new Size( 91 , 17 );
        wholeWordCheckBox.TabIndex = 2;
        wholeWordCheckBox.Text = StringDecoder.Decode( -1375320920 );
        wholeWordCheckBox.UseVisualStyleBackColor = true;
        wholeWordCheckBox.CheckedChanged += new EventHandler( SearchOption_CheckedChanged );
        searchTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        searchTextBox.Location = new Point( 56 , 4 );
        searchTextBox.Name = StringDecoder.Decode( -1375320902 );
        searchTextBox.Size = new Size( 258 , 20 );
        searchTextBox.TabIndex = 1;
        searchTextBox.TextChanged += new EventHandler( SearchTextBox_TextChanged );
        searchLabel.AutoSize = true;
        searchLabel.Location = new Point( 8 , 8 );
        searchLabel.Name = StringDecoder.Decode( -1375320887 );
        searchLabel.Size = new Size( 41 , 13 );
        searchLabel.TabIndex = 0;
        searchLabel.Text = StringDecoder.Decode( -1375321057 );
        searchResultsListView.Activation = ItemActivation.TwoClick;
        searchResultsListView.Columns.AddRange( new ColumnHeader[] { resultTopicColumn , resultCountColumn } );
        searchResultsListView.Dock = DockStyle.Fill;
        searchResultsListView.FullRowSelect = true;
        searchResultsListView.Location = new Point( 3 , 73 );
        searchResultsListView.Name = StringDecoder.Decode( -1375320871 );
        searchResultsListView.Size = new Size( 317 , 524 );
        searchResultsListView.TabIndex = 1;
        searchResultsListView.UseCompatibleStateImageBehavior = false;
        searchResultsListView.View = View.Details;
        searchResultsListView.ItemActivate += new EventHandler( SearchResults_ItemActivate );
        resultTopicColumn.Text = StringDecoder.Decode( -1375321612 );
        resultTopicColumn.Width = 39;
        resultCountColumn.Text = StringDecoder.Decode( -1375320856 );
        resultCountColumn.Width = 274;
        linksTab.Controls.Add( linksListView );
        linksTab.Location = new Point( 4 , 22 );
        linksTab.Name = StringDecoder.Decode( -1375320858 );
        linksTab.Padding = new Padding( 5 );
        linksTab.Size = new Size( 329 , 606 );
        linksTab.TabIndex = 3;
        linksTab.Text = StringDecoder.Decode( -1375320844 );
        linksTab.UseVisualStyleBackColor = true;
        linksListView.Activation = ItemActivation.TwoClick;
        linksListView.Columns.AddRange( new ColumnHeader[] { linkReachableColumn ,
            linkTypeColumn , linkTopicColumn , linkNameColumn , linkTextColumn } );
        linksListView.ContextMenuStrip = linksContextMenu;
        linksListView.Dock = DockStyle.Fill;
        linksListView.FullRowSelect = true;
        linksListView.Location = new Point( 5 , 5 );
        linksListView.Name = StringDecoder.Decode( -1375320832 );
        linksListView.Size = new Size( 319 , 596 );
        linksListView.TabIndex = 0;
        linksListView.UseCompatibleStateImageBehavior = false;
        linksListView.View = View.Details;
        linksListView.ItemActivate += new EventHandler(
          delegate( object sender , EventArgs e ) {
              if( linksListView.FocusedItem != null ) {
                  HelpContent.HelpLink link = ( HelpContent.HelpLink ) linksListView.FocusedItem.Tag;
                  if( link.ContainedTopic != null ) {
                      ShowTopic( link.ContainedTopic.Name , null , RichTextBoxFinds.None , false ,
                        -( link.StartIndex - link.ContainedTopic.Index ) ,
                        link.StartIndex - link.ContainedTopic.Index , link.Length );
                  } else {
                      contentsTextBox.Select( link.StartIndex , link.Length );
                      tabControl.SelectedTab = contentsTab;
                      contentsTextBox.Focus();
                  }
              }
          } );
        linkReachableColumn.Text = StringDecoder.Decode( -1375320802 );
        linkTypeColumn.Text = StringDecoder.Decode( -1375338095 );
        linkTopicColumn.Text = StringDecoder.Decode( -1375320790 );
        linkNameColumn.Text = StringDecoder.Decode( -1375320773 );
        linkTextColumn.Text = StringDecoder.Decode( -1375320757 );
        linksContextMenu.Items.AddRange( new ToolStripItem[] { copyUnreachableMenuItem } );
        linksContextMenu.Name = StringDecoder.Decode( -1375320741 );
        linksContextMenu.Size = new Size( 171 , 26 );
        copyUnreachableMenuItem.Name = StringDecoder.Decode( -1375320722 );
        copyUnreachableMenuItem.Size = new Size( 170 , 22 );
        copyUnreachableMenuItem.Text = StringDecoder.Decode( -1375320713 );
        copyUnreachableMenuItem.Click += new EventHandler( CopyUnreachableMenuItem_Click );
        topicTextBox.BackColor = SystemColors.ControlLightLight;
        topicTextBox.BorderStyle = BorderStyle.None;
        topicTextBox.Cursor = Cursors.Arrow;
        topicTextBox.Dock = DockStyle.Fill;
        topicTextBox.HideSelection = false;
        topicTextBox.Highlight = null;
        topicTextBox.HighlightPen = null;
        topicTextBox.Location = new Point( 10 , 10 );
        topicTextBox.Name = StringDecoder.Decode( -1375320688 );
        topicTextBox.ReadOnly = true;
        topicTextBox.ScrollBars = RichTextBoxScrollBars.ForcedVertical;
        topicTextBox.ScrollPos = new Point( 0 , 0 );
        topicTextBox.SelectionHidden = false;
        topicTextBox.SelectionLinked = false;
        topicTextBox.Size = new Size( 655 , 612 );
        topicTextBox.TabIndex = 0;
        topicTextBox.Text = string.Empty;
        topicTextBox.MouseUp += new MouseEventHandler( TopicTextBox_MouseUp );
        topicTextBox.ObjectMouseMove += new MouseEventHandler( TopicTextBox_ObjectMouseMove );
        topicTextBox.ObjectMouseOff += new EventHandler( TopicTextBox_ObjectMouseOff );
        topicTextBox.MouseDown += new MouseEventHandler(
          delegate( object sender , MouseEventArgs e ) {
              if( e.Button == MouseButtons.Left )
                  pressedLink = hoveredLink;
          } );
        topicTextBox.LinkClicked += new LinkClickedEventHandler( TextBox_LinkClicked );
        toolbarPanel.AutoSize = true;
        toolbarPanel.Controls.Add( backButton );
        toolbarPanel.Controls.Add( forwardButton );
        toolbarPanel.Controls.Add( closeButton );
        toolbarPanel.Dock = DockStyle.Fill;
        toolbarPanel.Location = new Point( 3 , 3 );
        toolbarPanel.Name = StringDecoder.Decode( -1375320657 );
        toolbarPanel.Size = new Size( 1016 , 29 );
        toolbarPanel.TabIndex = 0;
        backButton.Location = new Point( 3 , 3 );
        backButton.Name = StringDecoder.Decode( -1375320656 );
        backButton.Size = new Size( 75 , 23 );
        backButton.TabIndex = 0;
        backButton.Text = StringDecoder.Decode( -1375320634 );
        backButton.UseVisualStyleBackColor = true;
        backButton.Click += new EventHandler(
          delegate( object sender , EventArgs e ) {
              if( backStack.Count > 0 ) {
                  forwardStack.Push( CaptureNavigationState() );
                  if( forwardStack.Count > 1000 )
                      forwardStack.RemoveBottom( forwardStack.Count - 1000 );
                  RestoreNavigationState( backStack.Pop() );
                  UpdateNavigationButtons();
              }
          } );
        forwardButton.Location = new Point( 84 , 3 );
        forwardButton.Name = StringDecoder.Decode( -1375320620 );
        forwardButton.Size = new Size( 75 , 23 );
        forwardButton.TabIndex = 1;
        forwardButton.Text = StringDecoder.Decode( -1375320579 );
        forwardButton.UseVisualStyleBackColor = true;
        forwardButton.Click += new EventHandler(
          delegate( object sender , EventArgs e ) {
              if( forwardStack.Count > 0 ) {
                  backStack.Push( CaptureNavigationState() );
                  if( backStack.Count > 1000 )
                      backStack.RemoveBottom( backStack.Count - 1000 );
                  RestoreNavigationState( forwardStack.Pop() );
                  UpdateNavigationButtons();
              }
          } );
        closeButton.DialogResult = DialogResult.Cancel;
        closeButton.Location = new Point( 170 , 3 );
        closeButton.Margin = new Padding( 8 , 3 , 8 , 3 );
        closeButton.Name = StringDecoder.Decode( -1375332874 );
        closeButton.Size = new Size( 75 , 23 );
        closeButton.TabIndex = 2;
        closeButton.Text = StringDecoder.Decode( -1375319538 );
        closeButton.UseVisualStyleBackColor = true;
        closeButton.Click += new EventHandler( CloseButton_Click );
        AutoScaleDimensions = new SizeF( 6F , 13F );
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size( 1022 , 673 );
        Controls.Add( mainLayout );
        Name = StringDecoder.Decode( -1375319525 );
        StartPosition = FormStartPosition.CenterParent;
        Text = StringDecoder.Decode( -1375335605 );
        mainLayout.ResumeLayout( false );
        mainLayout.PerformLayout();
        splitContainer.Panel1.ResumeLayout( false );
        splitContainer.Panel2.ResumeLayout( false );
        splitContainer.ResumeLayout( false );
        tabControl.ResumeLayout( false );
        contentsTab.ResumeLayout( false );
        outlineTab.ResumeLayout( false );
        indexTab.ResumeLayout( false );
        indexLayout.ResumeLayout( false );
        indexPanel.ResumeLayout( false );
        indexPanel.PerformLayout();
        searchTab.ResumeLayout( false );
        searchLayout.ResumeLayout( false );
        searchPanel.ResumeLayout( false );
        searchPanel.PerformLayout();
        linksTab.ResumeLayout( false );
        linksContextMenu.ResumeLayout( false );
        toolbarPanel.ResumeLayout( false );
        ResumeLayout( false );
    }

    /// <summary>
    /// Explicit members for the HelpViewer interface. Show calls base.Show.
    /// </summary>
    void HelpViewer.Hide() {
        Hide();
    }

    void HelpViewer.Show() {
        base.Show();
    }

    void HelpViewer.BringToFront() {
        BringToFront();
    }

    private sealed class ListItemSorter : IComparer {

        public ListItemSorter() {
        }

        /// <summary>
        /// The second column is parsed as an integer and sorted in descending order: counts 5 and 3
        /// give 3 - 5 = -2, so the row with 5 comes first. Equal counts are ordered by topic title.
        /// </summary>
        public int Compare( object a , object b ) {
            ListViewItem left = ( ListViewItem ) a;
            ListViewItem right = ( ListViewItem ) b;
            int result = int.Parse( right.SubItems[1].Text ) -
              int.Parse( left.SubItems[1].Text );
            if( result == 0 )
                result = string.Compare( left.Text , right.Text );
            return result;
        }
    }

    /// <summary>
    /// The view kept for Back and Forward: the topic, scroll position, selection and search
    /// highlight settings.
    /// </summary>
    public struct NavigationState {

        public HelpContent.HelpTopic SelectedTopic;

        public int FirstVisibleCharIndex;

        public int SelectionStart;

        public int SelectionLength;

        public string SearchText;

        public RichTextBoxFinds SearchFindOptions;

        public bool SearchHighlight;

        public NavigationState( HelpContent.HelpTopic selectedTopic ,
          int firstVisibleCharIndex ,
          int selectionStart ,
          int selectionLength ,
          string searchText ,
          RichTextBoxFinds searchFindOptions ,
          bool searchHighlight ) {
            SelectedTopic = selectedTopic;
            FirstVisibleCharIndex = firstVisibleCharIndex;
            SelectionStart = selectionStart;
            SelectionLength = selectionLength;
            SearchText = searchText;
            SearchFindOptions = searchFindOptions;
            SearchHighlight = searchHighlight;
        }

        /// <summary>
        /// False when the snapshot was taken before any topic was shown.
        /// </summary>
        public bool Valid {
            get { return !( SelectedTopic == null ); }
        }
    }
}
