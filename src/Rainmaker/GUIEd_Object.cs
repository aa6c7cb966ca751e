/*
 * Links settings edited in the inspector on a Unity GameObject to a runtime GUIObject node.
 * CreateObject writes a small uiobj XML description and hands it to a parent Neuron's add method,
 * then pushes images, texture packs, fonts and the text style onto the object it gets back. Most
 * public fields have a private underscore twin that holds the value last applied: the Set methods
 * copy fields into their twins without notifying anyone, and the Poll methods compare each pair
 * and, when they differ, update the twin and call _object.onChange with a key. UpdateNodeValues
 * runs this polling and steers legacy Animation playback, which ObjectStateChanged and the On*
 * callbacks start and stop. It does nothing until Refresh has created _object.
 */
using System;
using System.Text;
using System.Collections.Generic;
using DeepThought;
using System.Linq;
using UnityEngine;


[ExecuteInEditMode]
public class GUIEd_Object : MonoBehaviour {

	/// <summary>
	/// Stored into _buttonMask by CreateObject, together with ellipseMaskPercent.
	/// </summary>
	public enum ButtonMask { Rectangle, Ellipse }

	/// <summary>
	/// Each public field below is what the inspector edits, and the underscore field after it is
	/// the last value pushed to _object; a Poll method only sends a change when the two differ.
	/// </summary>
	public bool 						isActive =			true;
	private bool 						_isActive =			true;
	public bool 						isVisible =			true;
	private bool 						_isVisible =		true;
	public bool 						isInteractive =		true;
	private bool 						_isInteractive =	true;
	/// <summary>
	/// Floored to an int before it is written into the XML or pushed with setValue, so 2.7 becomes
	/// depth 2.
	/// </summary>
	public float 						zdepth;
	private float 						_zdepth;

	public bool							showBounds;
	public float 						xoffset;
	private float 						_xoffset;
	public float 						yoffset;
	private float 						_yoffset;
	/// <summary>
	/// With MeasurementUnit.Percent, offsetAsPixels multiplies the offset by the parent's screen
	/// width or height rather than treating it as pixels.
	/// </summary>
	public MeasurementUnit				xoffsetunit;
	private MeasurementUnit				_xoffsetunit;
	public MeasurementUnit 				yoffsetunit;
	private MeasurementUnit 			_yoffsetunit;
	public float 						width =				100;
	private float 						_width =			100;
	public float 						height =			100;
	private float 						_height =			100;
	public MeasurementUnit 				widthunit;
	private MeasurementUnit 			_widthunit;
	public MeasurementUnit 				heightunit;
	private MeasurementUnit 			_heightunit;

	public bool							showAnchor;
	public bool							showVerticalAnchor;
	public bool							showHorizontalAnchor;
	/// <summary>
	/// Anchor edges: when both edges of an axis are set, offsetAsPixels ignores assignments on that
	/// axis.
	/// </summary>
	public bool 						top =				true;
	private bool 						_top =				true;
	public bool 						bottom =			false;
	private bool 						_bottom =			false;
	public bool 						left =				true;
	private bool 						_left =				true;
	public bool 						right =				false;
	private bool 						_right =			false;
	public AnchorMode					anchorModeV;
	private AnchorMode					_anchorModeV;
	public AnchorMode					anchorModeH;
	private AnchorMode					_anchorModeH;
	public float 						lockratio =			1;
	private float 						_lockratio =		1;
	public GUIAnchor.LockAspect			lockaspect =		GUIAnchor.LockAspect.WIDTH;
	private GUIAnchor.LockAspect		_lockaspect =		GUIAnchor.LockAspect.WIDTH;

	public bool 						showText;
	public string 						textid =			string.Empty;
	private string 						_textid =			string.Empty;
	public string 						overrideLocalisationRoot;
	public GUIEd_TextStyle				textstyle;

	public float						textscale = 			1f;
	private float 						_textscale = 			1f;
	public bool							textscaleAsPercentage;
	private bool						_textscaleAsPercentage;
	public TextAsset 					textfont;
	private TextAsset 					_textfont;
	public FontPack 					fontPack;
	private FontPack 					_fontPack;

	public GUIObjectTextData.Alignment 	textalign =			GUIObjectTextData.Alignment.Left;
	private GUIObjectTextData.Alignment _textalign =		GUIObjectTextData.Alignment.Left;
	public GUIObjectTextData.Anchor 	textanchor =		GUIObjectTextData.Anchor.Top;
	private GUIObjectTextData.Anchor 	_textanchor =		GUIObjectTextData.Anchor.Top;
	public GUIObjectTextData.Fitting 	textfitting =		GUIObjectTextData.Fitting.FIT_SMALLER;
	private GUIObjectTextData.Fitting 	_textfitting =		GUIObjectTextData.Fitting.FIT_SMALLER;

	public float 						textrotation =		0;//degrees
	private float 						_textrotation =		0;

	public float 						lineheight =		1;
	private float 						_lineheight =		1;

	public bool 						wordwrap =			true;
	private bool 						_wordwrap =			true;
	/// <summary>
	/// Initialised to the unlit vertex-colour shader; SetImageProperties only chooses a default
	/// when this is null or empty.
	/// </summary>
	public string 						shader =			defaultShader;
	private string 						_shader;
	public Texture 						gradient;
	public float 						gradientY;

	public bool 						showImage;
	public Texture 						image;
	private Texture 					_image;
	public TexturePack 					texturePack;
	private TexturePack 				_texturePack;
	public float 						texturePackIndex;
	private float 						_texturePackIndex;
	public bool 						showImageAlpha;
	public Texture 						imageAlpha;
	private Texture 					_imageAlpha;
	public TexturePack 					texturePackAlpha;
	private TexturePack 				_texturePackAlpha;
	public float 						texturePackIndexAlpha;
	private float 						_texturePackIndexAlpha;
	public bool 						showImageProperties;
	public GUIObjectImageData.Fitting	imagefitting =		GUIObjectImageData.Fitting.FIT;
	private GUIObjectImageData.Fitting	_imagefitting =		GUIObjectImageData.Fitting.FIT;
	public GUIObjectImageData.Anchor	imageanchor =		GUIObjectImageData.Anchor.Center;
	private GUIObjectImageData.Anchor	_imageanchor =		GUIObjectImageData.Anchor.Center;
	public float 						imageoffsetx;
	private float 						_imageoffsetx;
	public float 						imageoffsety;
	private float 						_imageoffsety;
	public float 						imagescalex =		1f;
	private float 						_imagescalex =		1f;
	public float 						imagescaley =		1f;
	private float 						_imagescaley =		1f;
	public float 						horizontalskew =	0;
	private float 						_horizontalskew =	0;
	public float 						imagerot =			0;
	private float 						_imagerot =			0;

	public bool showVertexColors;
	public Color 						topLeft =			Color.white;
	private Color 						_topLeft =			Color.white;
	public Color 						topRight =			Color.white;
	private Color 						_topRight =			Color.white;
	public Color 						bottomLeft =		Color.white;
	private Color 						_bottomLeft =		Color.white;
	public Color 						bottomRight =		Color.white;
	private Color 						_bottomRight =		Color.white;

	public AnimationClip				guiAnimation;
	private AnimationClip				_guiAnimation;

	public bool							showInteractiveOptions;
	public ButtonMask					buttonMask;
	private ButtonMask					_buttonMask;
	public float 						ellipseMaskPercent =	100;
	private float 						_ellipseMaskPercent;

	public bool 						showInteractiveOptions_Over;
	public AnimationClip				onOverAnimation;
	private AnimationClip				_onOverAnimation;
	public GUIEd_Event[]				onOverEvents;
	public SignalSender					onOverSignals;
	/// <summary>
	/// The has*Events flags are recomputed in CreateObject: each is true if the state has an
	/// animation clip, at least one GUIEd_Event, or a SignalSender with at least one receiver.
	/// </summary>
	public bool							hasOverEvents;
	public GUIEd_Object					onOverState;

	public bool 						showInteractiveOptions_Leave;
	public AnimationClip				onLeaveAnimation;
	private AnimationClip				_onLeaveAnimation;
	public GUIEd_Event[]				onLeaveEvents;
	public SignalSender					onLeaveSignals;
	public bool							hasLeaveEvents;
	public GUIEd_Object					onLeaveState;
	public Color 						gizmoColor =		Color.yellow;
	/* Try to find a unique identifier for 'interactive'
	 */
	public static Color					INTERACTIVITY_COLOUR = Color.green + Color.cyan;

	public bool 						showInteractiveOptions_Press;
	public AnimationClip				onPressAnimation;
	private AnimationClip				_onPressAnimation;
	public GUIEd_Event[]				onPressEvents;
	public SignalSender					onPressSignals;
	public bool							hasPressEvents = false;
	public GUIEd_Object					onPressState;
	public bool 						showInteractiveOptions_Release;
	public AnimationClip				onReleaseAnimation;
	private AnimationClip				_onReleaseAnimation;
	public GUIEd_Event[]				onReleaseEvents;
	public SignalSender					onReleaseSignals;
	public bool							hasReleaseEvents;
	public GUIEd_Object					onReleaseState;

	public bool 						showInteractiveOptions_Held;
	public bool							dragOnHeld;
	private bool						_dragOnHeld;
	public AnimationClip				onHeldAnimation;
	private AnimationClip				_onHeldAnimation;
	public GUIEd_Event[]				onHeldEvents;
	public SignalSender					onHeldSignals;
	public bool							hasHeldEvents;
	public GUIEd_Object					onHeldState;
	public bool							hasEvents;
	private bool 						_leaveOnDrag = 		true;
	public bool 						leaveOnDrag = 		true;

	/// <summary>
	/// The runtime node created from _xml; it stays null until CreateObject has had a non-null
	/// parent.
	/// </summary>
	public GUIObject 					_object;
	private GUIInputButton				_buttonNeuron;
	/// <summary>
	/// Only assigned when hasEvents is true at creation, because only then does the XML include a
	/// button child.
	/// </summary>
	public GUIInputButton 				button { get { return _buttonNeuron; } }

	/// <summary>
	/// Worked example for Percent units: xoffset 0.25 with a parent 800 pixels wide gives 0.25 *
	/// 800 = 200 pixels; without a parent GUIEd_Object, Screen.width is used.
	/// </summary>
	public Vector2 						offsetAsPixels {
		get { return new Vector2(xoffset * (xoffsetunit == MeasurementUnit.Percent ? parent != null ? parent._object.screenBounds.width : Screen.width : 1), yoffset * (yoffsetunit == MeasurementUnit.Percent ? parent != null ? parent._object.screenBounds.height : Screen.height : 1)); } 
		// Inverse of the getter. An axis anchored on both edges is left unchanged; for example,
		// setting x = 200 with a parent 800 pixels wide stores 0.25 when in Percent units.
		set { 
			if( !left || !right )
				xoffset = xoffsetunit == MeasurementUnit.Percent ? value.x / (parent != null ? parent._object.screenBounds.width : Screen.width) : value.x;
			if( !top || !bottom )
				yoffset = yoffsetunit == MeasurementUnit.Percent ? value.y / (parent != null ? parent._object.screenBounds.height : Screen.height) : value.y;
		}
	}
	private Camera						_guiCamera;

	/// <summary>
	/// Holds the generated XML only while parent.add runs, and is cleared afterwards and by DeInit.
	/// </summary>
	public string						_xml;
	private string						_currentAnimation;
	private bool						_refreshed;
	/// <summary>
	/// True while a state or GUI animation drives this object; StartAnimation also sets it on every
	/// descendant GUIEd_Object so that they take the animating path in UpdateNodeValues.
	/// </summary>
	private bool						_animating;
	public bool							animating { get { return _animating; } set { _animating = value; } }

	public string						_pOverrideLocalisationRoot {
		get { return overrideLocalisationRoot; }
		set {
			overrideLocalisationRoot = value;
			// Dropping the cached localisation node makes the text data resolve it again under the
			// new root.
			if( _object != null && _object.textData != null ) _object.textData._locNode = null;
		}
	}

	private const string				defaultShader =		"Custom/VertexColorUnlit";
	private const string				defaultShaderAlpha ="Custom/VertexColorUnlitAlpha";
	public GameObject					renderObject;

	/// <summary>
	/// The path is relative to this transform and may contain slashes; the result is null when no
	/// child matches or when the child has no GUIEd_Object.
	/// </summary>
	public GUIEd_Object GetGUIObject( string path )
	{
		Transform child = transform.Find( path );
		if( child == null ) return null;
		return child.gameObject.GetComponent<GUIEd_Object>();
	}

	// HACK !!! If an texture is assigned directly, we can't resolve the file path after the imaging packing process is done
	// Remap the name to the new TexturePack directly.
	public int RemapTextureIndex( TexturePack dst )
	{
		// Passes both the public fields and their twins by ref, so the remap writes the new pack
		// and index straight into the inspector values.
		return RemapTextureIndex( dst, "texturePackIndex",
								  ref this._texturePack,
								  ref this.texturePack,
								  ref this._texturePackIndex,											       ref this.texturePackIndex
								  );
	}

	public int RemapTextureIndexAlpha( TexturePack dst )
	{
		return RemapTextureIndex( dst, "texturePackIndexAlpha",
								 ref this._texturePackAlpha, 					                ref this.texturePackAlpha,
								  ref this._texturePackIndexAlpha,											         ref this.texturePackIndexAlpha
								 );
	}

	/// <summary>
	/// Finds the image name at the current index in the old pack, then looks that name up in dst
	/// and stores its position as the new index. Example: index 3 in the old pack names
	/// "icons/star"; if dst lists it at position 7, both index fields become 7 and 7 is returned.
	/// If the name is absent from dst, the index is left as it was, although the pack fields
	/// already point at dst.
	/// </summary>
	private int RemapTextureIndex( TexturePack dst,
								  string       texturePackIndexName,
								  ref TexturePack _texturePackRef,
								  ref TexturePack texturePackRef,
								  ref float       _texturePackIndexRef,
								  ref float       texturePackIndexRef
								 )
	{
		// Nothing to map from: both pack fields become dst (which may be null) and 0 is returned
		// without touching the index.
		if( _texturePackRef == null || dst == null )
		{
			// Must have been hand edited (not inspector) 
			texturePackRef = _texturePackRef = dst;
			return 0;
		}

		// What's its index in the current dst?
		TexturePack src = _texturePackRef;
		dst.Init();
		// Both pack fields are switched to dst before the source is checked, so the early returns
		// below still leave dst assigned.
		texturePackRef = _texturePackRef = dst;

		if( !src.Init() )
		{
			Debug.LogWarning( "TexturePack [" + src.name + "] failed to initialise. Check 'Map' and 'Texture'" );
			return 0;
		}

		string[] srcNames = src.GetNames();
		// The float index is truncated by the cast below, so 2.9 reads entry 2.
		if( texturePackIndexRef >= srcNames.Length )
		{
			Debug.LogWarning( "TexturePackIndex [" + texturePackIndexRef + "] is greater than the number of images [" + srcNames.Length + "] in texture pack [" + src.name + "]" );
			return 0;
		}

		string path = srcNames[( int )texturePackIndexRef];

		// What's the index??
		string[] dstNames = dst.GetNames();
		int index = 0;
		foreach( string str in dstNames )
		{
			if( str == path )
			{
				// Sets the public index before the call; UpdateTexturePackIndexNeuron then pushes
				// it and copies it into the twin, unless the truncated old and new values already
				// match.
				texturePackIndexRef = index;
				UpdateTexturePackIndexNeuron( texturePackIndexName, 
											 ref texturePackRef,
											 ref _texturePackIndexRef,
											 ref texturePackIndexRef
					                        );

				return ( int )texturePackIndexRef;
			}
			index++;
		}

		return ( int )texturePackIndexRef;
	}

	/// <summary>
	/// Leaves at once in play mode or after Refresh has run.
	/// </summary>
	public void Start() 
	{
		if( Application.isPlaying ) return;
		if( _refreshed == true ) return;

		GameObject guiCameraObject = GameObject.Find( "GUICamera" );
		if( guiCameraObject == null ) return;
	}

	/// <summary>
	/// Stores the camera for gizmo drawing and builds the node. Outside play mode the rebuild is
	/// forced, so an existing node is deinitialised first. A null parent leaves _object unset,
	/// which leads to the error below.
	/// </summary>
	public void Refresh( Camera camera_, Neuron parent ) 
	{
		_guiCamera = camera_;
		CreateObject( parent: parent, renderObject: null, force: !Application.isPlaying );
		_animating = false;
		_refreshed = true;
		if( _object == null )
		{
			Debug.LogError( "Could not create " + name );
			return;
		}
		renderObject = _object.gameObject;
	}

	private void DeInit()
	{
		// Requires _object to be non-null; CreateObject only calls this when it is.
		_object.Deinitialise();
		_xml = null;
	}

	/// <summary>
	/// Steps: snapshot every field into its twin, derive the event flags, generate and add the XML
	/// node if needed, attach assets, find the button neuron, send initialise, and do a full
	/// refresh. In play mode an existing _object is reused and only its assets and state are
	/// reapplied.
	/// </summary>
	private void CreateObject( Neuron parent, GameObject renderObject = null, bool force = false )
	{
		if( parent == null ) return;

		bool createNew = true;
		if( _object != null )
		{
			if( Application.isPlaying ) 
			{
				createNew = false;
			}
			else
			if( force == true )
			{
				DeInit();
			}
		}

		// Writing the twins here means the next UpdateNodeValues sees no differences and sends no
		// onChange for values just built into the node.
		_isActive = isActive;
		_isVisible = isVisible;
		_isInteractive = isInteractive;
		_zdepth = zdepth;
		SetAnchor();
		SetBounds();
		SetVertexColors();
		SetImageProperties();
		SetTextProperties();

		hasOverEvents = ( onOverAnimation != null || ( onOverEvents != null && onOverEvents.Length > 0 ) || ( onOverSignals != null && onOverSignals.receivers != null && onOverSignals.receivers.Length > 0 ) );
		hasLeaveEvents = ( onLeaveAnimation != null || ( onLeaveEvents != null && onLeaveEvents.Length > 0 )  || ( onLeaveSignals != null && onLeaveSignals.receivers != null && onLeaveSignals.receivers.Length > 0 ) );
		hasPressEvents = ( onPressAnimation != null || ( onPressEvents != null && onPressEvents.Length > 0 ) || ( onPressSignals != null && onPressSignals.receivers != null && onPressSignals.receivers.Length > 0 ) );
		hasReleaseEvents = ( onReleaseAnimation != null || ( onReleaseEvents != null && onReleaseEvents.Length > 0 ) || ( onReleaseSignals != null && onReleaseSignals.receivers != null && onReleaseSignals.receivers.Length > 0 ) );
		hasHeldEvents = ( onHeldAnimation != null || ( onHeldEvents != null && onHeldEvents.Length > 0 ) || ( onHeldSignals != null && onHeldSignals.receivers != null && onHeldSignals.receivers.Length > 0 ) );
		hasEvents = hasOverEvents || hasLeaveEvents || hasPressEvents || hasReleaseEvents || hasHeldEvents;
		// Switches the gizmo to the interactivity colour whenever any state has something
		// attached.
		gizmoColor = hasEvents ? INTERACTIVITY_COLOUR : Color.yellow;

		_dragOnHeld = dragOnHeld;
		_leaveOnDrag = leaveOnDrag;

		_buttonMask = buttonMask;
		_ellipseMaskPercent = ellipseMaskPercent;

		UpdateAnimation( "onOverAnimation", ref _onOverAnimation, ref onOverAnimation );
		UpdateAnimation( "onLeaveAnimation", ref _onLeaveAnimation, ref onLeaveAnimation );
		UpdateAnimation( "onPressAnimation", ref _onPressAnimation, ref onPressAnimation );
		UpdateAnimation( "onHeldAnimation", ref _onHeldAnimation, ref onHeldAnimation );
		UpdateAnimation( "onReleaseAnimation", ref _onReleaseAnimation, ref onReleaseAnimation );
		UpdateAnimation( "guiAnimation", ref _guiAnimation, ref guiAnimation );

		if( createNew ) 
		{
			StringBuilder builder = new StringBuilder();
			// The generated element looks like <uiobj name="Play" zdepth="2" dragOnHeld="true"
			// leaveOnDrag="true">, with a button child when there are events.
			builder.AppendFormat("<uiobj name=\"{0}\" zdepth=\"{1}\"", name, Mathf.FloorToInt( zdepth ));

			bool hasImage = false;
			if( texturePack != null )
			{
				// When the index is outside the pack's names, only a warning is logged; the pack
				// is still assigned to the object below.
				texturePack.Init(); // Calling this twice just ensures that it is setup
				string[] names = texturePack.GetNames();
				int index = (int)texturePackIndex;
				if( index < 0 || index >= names.Length )
				{
					Debug.LogWarning( name + " has a texturePackIndex out of range: " + index );
				}
				else
				{
					hasImage = true;
				}
			}
			if( image != null )
			{
				hasImage = true;
			}
			
			// Boolean ToString gives "True" or "False", so it is lowercased to the XML form.
			builder.AppendFormat(" dragOnHeld=\"{0}\"", _dragOnHeld.ToString().ToLower());
			builder.AppendFormat(" leaveOnDrag=\"{0}\"", _leaveOnDrag.ToString().ToLower());
			builder.Append(">");
			
			if( hasEvents )
			{
				// All five event lists are written inside one button element;
				// GUIEd_Event.GetEventXml builds each list's XML.
				builder.Append("<button name=\"button\" relay=\"tick\">");
				builder.Append(GUIEd_Event.GetEventXml("onOver", onOverEvents));
				builder.Append(GUIEd_Event.GetEventXml("onLeave", onLeaveEvents));
				builder.Append(GUIEd_Event.GetEventXml("onPress", onPressEvents));
				builder.Append(GUIEd_Event.GetEventXml("onHeld", onHeldEvents));
				builder.Append(GUIEd_Event.GetEventXml("onRelease", onReleaseEvents));
				builder.Append("</button>");
			}
			
			builder.Append("</uiobj>");
			
			_xml = builder.ToString();
			// The cast yields null if add returns something other than a GUIObject, which makes
			// Refresh log an error.
			_object = parent.add( _xml, this ) as GUIObject;
			_xml = null;
		}

		if( image != null )
		{
			_object.SetImageAsset( image );
		}

		if( texturePack != null )
		{
			_object.SetTexturePackAsset( texturePack );
		}
		if( texturePackAlpha != null )
		{
			_object.SetTexturePackAlphaAsset( texturePackAlpha );
		}

		if( fontPack != null )
		{
			_object.SetFontPackAsset( fontPack );
		}
		
		if( textstyle != null )
		{
			// The style is refreshed first so that _style is current before its reference is
			// handed to the object.
			textstyle.Refresh( force );
			_object.SetTextStyleRef( textstyle._style );
		}

		if( hasEvents )
		{
			_buttonNeuron = _object.getNeuron( "button" ) as GUIInputButton;
			if( _buttonNeuron != null ) _buttonNeuron.SetEditorObject( this );
		}

		// Sent after the assets and the button editor link are set, so initialisation sees them.
		_object.message( Extensions.CreateMessage( "initialise", "down" ) );
		_object.monoObject = this;
		_object.gameObject = gameObject;

		transform.position = Vector3.zero;
		// A static flag shared by every image, raised only for the duration of this one full
		// refresh.
		GUIObjectImageData.FullRefreshMode = true;
		_object.Refresh( true );
		GUIObjectImageData.FullRefreshMode = false;
	}

	/// <summary>
	/// Maps an interaction name to a cross-fade of the matching cached clip. "Enable", "Disable"
	/// and any unknown name do nothing, as does a state whose clip is null.
	/// </summary>
	public void ObjectStateChanged( string interactionType )
	{
		switch( interactionType )
		{
		case "Press":
			StartAnimation( _onPressAnimation, StartAnimationType.CrossFade );
			break;
		case "Over":
			StartAnimation( _onOverAnimation, StartAnimationType.CrossFade );
			break;
		case "Release":
			StartAnimation( _onReleaseAnimation, StartAnimationType.CrossFade );
			break;
		case "Held":
			StartAnimation( _onHeldAnimation, StartAnimationType.CrossFade );
			break;
		case "Leave":
			StartAnimation( _onLeaveAnimation, StartAnimationType.CrossFade );
			break;
		case "Enable":
			break;
		case "Disable":
			break;
		}
	}

	// Animation Callbacks
	public float	OnGetAnimParametric()
	{
		// Syncs _guiAnimation with the inspector field before reading the current animation state.
		UpdateAnimation( "guiAnimation", ref _guiAnimation, ref guiAnimation );
		return GetAnimParametric();
	}

	public bool OnGetAnimPlaying()
	{
		UpdateAnimation( "guiAnimation", ref _guiAnimation, ref guiAnimation );
		return GetAnimPlaying();
	}

	public void OnPlayAnimation( float speed = 1.0f )
	{
		UpdateAnimation( "guiAnimation", ref _guiAnimation, ref guiAnimation );
		// Plays the guiAnimation clip by its plain clip reference; this call passes no name to the
		// string overload.
		StartAnimation( guiAnimation, StartAnimationType.Play, speed: speed );
	}

	public void		OnPlayAnimation( string animName, float speed = 1.0f )
	{
		UpdateAnimation( "guiAnimation", ref _guiAnimation, ref guiAnimation );
		// animName must be a state name already on the Animation component, such as one built by
		// AnimationName.
		StartAnimation( animName, StartAnimationType.Play, speed: speed );
	}

	/// <summary>
	/// Rewinds and stops every state, then clears the animating flag on this object and on every
	/// descendant GUIEd_Object, the same set StartAnimation flagged.
	/// </summary>
	public void	OnStopAnimation( )
	{
		if( animation != null )
		{
			animation.Rewind();
			animation.Stop();
		}
		_currentAnimation = null;
		GUIEd_Object[] eds = transform.GetComponentsInChildren<GUIEd_Object>();
		foreach( GUIEd_Object ed in eds )
		{
			ed.animating = false;
		}
		_animating = false;
	}

	public void OnRewindAnimation()
	{
		if( _currentAnimation != null )
		{
			// Only resets the playback position; the state keeps playing if it was playing.
			this.animation[_currentAnimation].normalizedTime = 0;
		}
	}

	internal enum StartAnimationType { CrossFade, Play }

	private void StartAnimation( AnimationClip clip, StartAnimationType startType, float speed = 1.0f )
	{
		if( clip != null )
		{
			// Uses the same naming as ConfigureAnimation so that the state registered there is
			// found.
			string animName = AnimationName( clip );
			StartAnimation( animName, startType, clip.length, speed: speed );
		}
	}

	/// <summary>
	/// If the state is missing, the Animation component is rebuilt once from the cached clips; if
	/// the state is still missing (always the case in edit mode, where ConfigureAnimation returns
	/// early), the call silently does nothing.
	/// </summary>
	private void StartAnimation( string animName, StartAnimationType startType, float clipLength = -1, float speed = 1.0f )
	{
		if( animation == null || animation[animName] == null )
		{
			ConfigureAnimation();
			if( animation == null || animation[animName] == null ) return;
		}

		_currentAnimation = animName;
		this.animation[_currentAnimation].speed = speed;
		//Start up the animation specified in the button's animation
		this.animation[_currentAnimation].time = 0;

		switch( startType )
		{
		case StartAnimationType.CrossFade:
		default:
			// With the default clipLength of -1 the fade length is the state's own clip length, so
			// the blend runs over the whole clip; PlayMode.StopAll stops the other states.
			this.animation.CrossFade( _currentAnimation, clipLength == -1 ? this.animation[_currentAnimation].clip.length : clipLength, PlayMode.StopAll );
			break;
		case StartAnimationType.Play:
			this.animation.Play( _currentAnimation, AnimationPlayMode.Stop );
			break;
		}

		GUIEd_Object[] eds = transform.GetComponentsInChildren<GUIEd_Object>();
		foreach( GUIEd_Object ed in eds )
		{
			ed.animating = true;
		}
		_animating = true;
		// Pushes current values right away instead of waiting for the next Update.
		UpdateNodeValues();
	}

	private float GetAnimParametric( )
	{
		// Returns 0 when no Animation component or no current state exists; otherwise returns the
		// state's normalised time, 1 meaning one full pass.
		if( this.animation == null ) return 0;
		if( this.animation[_currentAnimation] == null ) return 0;
		return this.animation[_currentAnimation].normalizedTime;
	}

	private bool GetAnimPlaying( )
	{
		if( this.animation == null ) return false;
		if( this.animation[_currentAnimation] == null ) return false;
		// An Animation state is enabled while it is playing.
		return this.animation[_currentAnimation].enabled;
	}

	private string AnimationName( AnimationClip clip )
	{
		// Example: clip "Pulse" on a GameObject named "PlayButton" gives "Pulse_PlayButton".
		return clip.name + "_" + name;
	}

	void OnDrawGizmosSelected() 
	{
		// Draws through the stored GUI camera, using green-cyan for interactive objects and yellow
		// otherwise.
		if( _object != null ) _object.OnDrawGizmos( _guiCamera, gizmoColor );
	}

	void Update() 
	{
		// In the editor nothing runs here, so edit-mode changes reach the node only when
		// UpdateNodeValues or Refresh is called.
		if( Application.isPlaying ) UpdateNodeValues();
	}

	private void SetBounds() 
	{
		_xoffset = xoffset;
		_yoffset = yoffset;
		_width = width;
		_height = height;
		_xoffsetunit = xoffsetunit;
		_yoffsetunit = yoffsetunit;
		_widthunit = widthunit;
		_heightunit = heightunit;
		// Recalculates the object's rectangle straight away; PollBounds also sends a "bounds"
		// change afterwards.
		if( _object != null ) _object.bounds.UpdateRect();
	}

	/// <summary>
	/// Any change to an offset, a size or a unit refreshes all of them together and sends one
	/// "bounds" change.
	/// </summary>
	public void PollBounds() 
	{
		if( _xoffset != xoffset || _yoffset != yoffset || _width != width || _height != height || _xoffsetunit != xoffsetunit || _yoffsetunit != yoffsetunit || _widthunit != widthunit || _heightunit != heightunit )
		{
			SetBounds();
			if( _object != null ) _object.onChange( "bounds" );
		}
	}

	private void SetAnchor() 
	{
		_bottom = bottom;
		_right = right;
		_left = left;
		_top = top;
		_anchorModeV = anchorModeV;
		_anchorModeH = anchorModeH;
		_lockratio = lockratio;
		_lockaspect = lockaspect;
	}

	/// <summary>
	/// Any change to the edge flags, the anchor modes, the lock aspect or the lock ratio sends one
	/// "anchor" change.
	/// </summary>
	public void PollAnchor() 
	{
		if( _top != top || _bottom != bottom || _left != left || _right != right || _anchorModeV != anchorModeV || _anchorModeH != anchorModeH || _lockaspect != lockaspect || _lockratio != lockratio )
		{
			SetAnchor();
			if( _object != null ) _object.onChange( "anchor" );
		}
	}

	private void SetVertexColors() 
	{
		_topLeft = topLeft;
		_topRight = topRight;
		_bottomLeft = bottomLeft;
		_bottomRight = bottomRight;
	}

	/// <summary>
	/// A change to any corner colour sends one "colour" change for all four.
	/// </summary>
	public void PollVertexColors() 
	{
		if( topLeft != _topLeft || topRight != _topRight || bottomLeft != _bottomLeft || bottomRight != _bottomRight )
		{
			SetVertexColors();
			if( _object != null ) _object.onChange( "colour" );
		}
	}

	private void SetImageProperties() 
	{
		_image = image;
		_texturePack = texturePack;
		_texturePackIndex = texturePackIndex;
		_imageAlpha = imageAlpha;
		_texturePackAlpha = texturePackAlpha;
		_texturePackIndexAlpha = texturePackIndexAlpha;
		_imagefitting = imagefitting;
		_imageanchor = imageanchor;
		_imageoffsetx = imageoffsetx;
		_imageoffsety = imageoffsety;
		_imagescalex = imagescalex;
		_imagescaley = imagescaley;
		_imagerot = imagerot;
		_horizontalskew = horizontalskew;

      	// Picks the alpha shader when either an alpha texture or an alpha texture pack is set; a
      	// shader already named is kept.
      	if( shader == null || shader == string.Empty ) 
      	{
			if( _imageAlpha != null || _texturePackAlpha != null )
			{
				shader = defaultShaderAlpha;
			}
			else
			{
				shader = defaultShader;
			}
		}

		_shader = shader;
	}

	/// <summary>
	/// Each property group sends its own change key, so one call can raise several onChange calls,
	/// in the order written here.
	/// </summary>
	public void PollImageProperties() 
	{
		if( _image != image ) 
		{
			_image = image;
			if( _object != null ) _object.onChange("image");
		}

		if( _texturePack != texturePack ) 
		{
			_texturePack = texturePack;
			if( _object != null ) _object.onChange("pack");
		}

		if( _texturePackIndex != texturePackIndex ) 
		{
			_texturePackIndex = texturePackIndex;
			if( _object != null ) _object.onChange("texturePackIndex");
		}

		if( _imageAlpha != imageAlpha ) 
		{
         	_imageAlpha = imageAlpha;
			if( _object != null ) _object.onChange( "imageAlpha" );
		}

		if( _texturePackAlpha != texturePackAlpha ) 
		{
			_texturePackAlpha = texturePackAlpha;
			if( _object != null ) _object.onChange( "packAlpha" );
		}

		if( _texturePackIndexAlpha != texturePackIndexAlpha ) 
		{
			_texturePackIndexAlpha = texturePackIndexAlpha;
			if( _object != null ) _object.onChange( "texturePackIndexAlpha" );
		}

		if( _imageoffsetx != imageoffsetx || _imageoffsety != imageoffsety )
		{
			_imageoffsetx = imageoffsetx;
			_imageoffsety = imageoffsety;
			if( _object != null ) _object.onChange("imageoffset");
		}

		if( _imagefitting != imagefitting || _imageanchor != imageanchor )
		{
			_imagefitting = imagefitting;
			_imageanchor = imageanchor;
			if( _object != null ) _object.onChange("fitting");
		}

		if( _imagescalex != imagescalex || _imagescaley != imagescaley )
		{
			_imagescalex = imagescalex;
			_imagescaley = imagescaley;
			if( _object != null ) _object.onChange("imagescale");
		}

		if( _imagerot != imagerot )
		{
			_imagerot = imagerot;
			if( _object != null ) _object.onChange("imagerot");
		}

		if( _horizontalskew != horizontalskew )
		{
			_horizontalskew = horizontalskew;
			if( _object != null ) _object.onChange("horizontalskew");
		}

		if( _shader != shader ) 
		{
			_shader = shader;
			if( _object != null ) _object.onChange("shader");
		}
	}

	/// <summary>
	/// Besides copying the text fields into their twins, in edit mode this upgrades an object that
	/// has a raw font asset but no FontPack.
	/// </summary>
	public void SetTextProperties() 
	{
		_textid = textid;
		_textscale = textscale;
		_textscaleAsPercentage = textscaleAsPercentage;
		_textfont = textfont;
		_fontPack = fontPack;

		// Upgrade an ofl font to a new one!!
		
		if( Application.isPlaying == false && _textfont != null && _fontPack == null )
		{
			GUIEd_Layout layout = GUIEd_Layout.Instance;
			foreach( FontPack fontPack in layout.fonts )
			{
				// Matches on the first font set's font only; the first matching pack wins, and the
				// raw font is then cleared in both the field and its twin.
				if( fontPack.fontsets[0].font == _textfont )
				{
					_fontPack = this.fontPack = fontPack;
					_textfont = this.textfont = null;
					break;
				}
			}
		}
		
		_textalign = textalign;
		_textanchor = textanchor;
		_textfitting = textfitting;
		_lineheight = lineheight;
		_wordwrap = wordwrap;
		_textrotation = textrotation;
	}

	/// <summary>
	/// Covers text properties only; image and colour changes are polled separately.
	/// </summary>
	public void PollTextProperties() 
	{
		if( _textid != textid ) 
		{
			_textid = textid;
			if( _object != null ) _object.onChange( "textid" );
		}

		if( _fontPack != fontPack ) 
		{
			_fontPack = fontPack;
			if( _object != null ) _object.onChange( "fontpack" );
		}

		if( _textscale != textscale ) 
		{
			_textscale = textscale;
			if( _object != null ) _object.onChange( "textscale" );
		}

		if( _textscaleAsPercentage != textscaleAsPercentage ) 
		{
			_textscaleAsPercentage = textscaleAsPercentage;
			if( _object != null ) _object.onChange("textscaleAsPercentage");
		}

		if( _textalign != textalign )
		{
			_textalign = textalign;
			if( _object != null ) _object.onChange( "textalign" );
		}

		if( _textanchor != textanchor )
		{
			_textanchor = textanchor;
			// The anchor change is sent under the same key as alignment.
			if( _object != null ) _object.onChange( "textalign" );
		}

		if( _textfitting != textfitting )
		{
			_textfitting = textfitting;
			if( _object != null ) _object.onChange( "textfitting" );
		}

		if( _lineheight != lineheight )
		{
			_lineheight = lineheight;
			if( _object != null ) _object.onChange( "lineheight" );
		}

		if( _wordwrap != wordwrap )
		{
			_wordwrap = wordwrap;
			if( _object != null ) _object.onChange( "wordwrap" );
		}

		if( _textrotation != textrotation )
		{
			_textrotation = textrotation;
			if( _object != null ) _object.onChange( "textrotation" );
		}
	}

	/// <summary>
	/// SetActive, SetVisible and SetInteractive write the field and its twin together, so
	/// UpdateNodeValues does not push these changes to the node.
	/// </summary>
	public void		SetActive( bool value )
	{
		_isActive = isActive = value;
	}

	public void		SetVisible( bool value )
	{
		_isVisible = isVisible = value;
	}

	public void		SetInteractive( bool value )
	{
		_isInteractive = isInteractive = value;
	}

	/// <summary>
	/// Paths: an invisible node stops after the flags; in play mode, when not animating, it polls
	/// only bounds, anchor and text. When an animation is current, the clip may be stopped and then
	/// everything is polled, because animation changes field values. In play mode with no current
	/// animation, _animating is cleared and nothing is polled. In edit mode it falls through to
	/// full polling.
	/// </summary>
	public void UpdateNodeValues() 
	{
		if( _object == null ) return;

		// The twin is not updated here, so the value is reassigned on every call while the field
		// and its twin differ.
		if( _isActive != isActive ) _object.active = isActive;
		if( _isVisible != isVisible ) _object.visible = isVisible;
		if( _isInteractive != isInteractive ) _object.interactive = isInteractive;
		// Reads the node's own flag, so an object hidden through _object also skips all further
		// polling.
		if( _object.visible == false ) return;
		
		if( Application.isPlaying && _animating == false ) 
		{
			PollBounds();
			PollAnchor();
			PollTextProperties( );
			return;
		}
		else 
		if( Application.isPlaying && animation != null && _currentAnimation != null )
		{
			// run the animating update
			var anim = animation[_currentAnimation];
			if( anim != null )
			{
				// Update the animation
				// If we attempt to auto stop animations in play mode based on deltatime, we end up stopping animations that haven't played at all
				// Because deltatime 0 is used with AnimPlaying / AnimParametric callbacks
				// So we don't do anything for the first frame
				if( Time.deltaTime == 0 )
				{
					anim.weight = 1;
					anim.enabled = true;
					// On a zero-delta frame the state is forced on and advanced by 16.7 ms, about
					// one frame at 60 fps, so that the end-of-clip check below does not treat it
					// as finished.
					anim.time += 16.7f / 1000.0f;
				}

				switch( anim.wrapMode )
				{
				// Only non-looping wrap modes are stopped here, once the normalised time passes 1;
				// Loop and PingPong keep running.
				case WrapMode.Default: case WrapMode.Once:
				case WrapMode.ClampForever:
					if( anim.normalizedTime > 1.0f )
					{
						OnStopAnimation( );
					}
					break;
				}
			}
		}
		else 
		if( Application.isPlaying )
		{
			_animating = false;
			return;
		}

		if( _zdepth != zdepth ) 
		{
			// Sent as a floored int, matching the depth written into the XML.
			_object.setValue( "zdepth", Mathf.FloorToInt( zdepth ) );
			_zdepth = zdepth;
		}

		/* Poll bound, anchor, text, image, shader
		 * Update animations
		 * Update booleans
		 * Update editor animation clips
		 */
		PollAnchor();
		PollBounds();
		PollImageProperties();
		PollVertexColors();

        if( Application.isPlaying == false )
        {
			// In edit mode the clip twins track the inspector so that ConfigureAnimation registers
			// the current clips once play starts.
			UpdateAnimation( "onOverAnimation", ref _onOverAnimation, ref onOverAnimation );
			UpdateAnimation( "onLeaveAnimation", ref _onLeaveAnimation, ref onLeaveAnimation );
			UpdateAnimation( "onPressAnimation", ref _onPressAnimation, ref onPressAnimation );
			UpdateAnimation( "onHeldAnimation", ref _onHeldAnimation, ref onHeldAnimation );
			UpdateAnimation( "onReleaseAnimation", ref _onReleaseAnimation, ref onReleaseAnimation );
			UpdateAnimation( "guiAnimation", ref _guiAnimation, ref guiAnimation );
        }
        
		// These reach the node through named neurons, not onChange keys.
		UpdateBoolNeuron( "dragOnHeld", ref _dragOnHeld, ref dragOnHeld );
		UpdateBoolNeuron( "leaveOnDrag", ref _leaveOnDrag, ref leaveOnDrag );
	}

	/// <summary>
	/// Like the other Update*Neuron helpers: does nothing and returns false when nothing changed;
	/// otherwise writes the new value to the named neuron, records it as old and returns true. A
	/// missing neuron is not checked for.
	/// </summary>
	private bool UpdateFloatNeuron( string neuronPath, ref float old, ref float curr )		
	{
		if( old == curr ) return false;
		_object.getNeuron( neuronPath ).Number = curr;
		old = curr;
		return true;
	}

	private bool UpdateBoolNeuron( string neuronPath, ref bool old, ref bool curr )		
	{
		if( old == curr ) return false;
		_object.getNeuron( neuronPath ).Boolean = curr;
		old = curr;
		return true;
	}
	
	private bool UpdateStringNeuron( string neuronPath, ref string old, string curr )		
	{
		if( old == curr ) return false;
		_object.getNeuron( neuronPath ).Text = curr;
		old = curr;
		return true;
	}
	
	private bool UpdateImageNeuron( string neuronPath, ref Texture old, ref Texture curr )	
	{
		if( old == curr ) return false;
		_object.SetImageAsset( curr );
		// Stores the texture name, or an empty string when the texture is cleared.
		_object.getNeuron( neuronPath ).Text = curr != null ? curr.name : string.Empty;
		old = curr;
		return true;
	}

	private bool UpdateTexturePackNeuron( string neuronPath, ref TexturePack old, ref TexturePack curr )	
	{
		if( old == curr ) return false;

		_object.SetTexturePackAsset( curr );

		_object.getNeuron( neuronPath ).Text = curr != null ? curr.name : string.Empty;

		// Remaps the main pack and index, whatever field curr came from.
		RemapTextureIndex(curr);

		old = curr;
		return true;
	}

	/// <summary>
	/// Compares truncated indices, so moving from 2.3 to 2.9 sends nothing. On a change it also
	/// updates "packimage" to the name at the new index, but only when the stored text differs.
	/// </summary>
	private bool UpdateTexturePackIndexNeuron( string neuronPath, ref TexturePack texturePackRef, ref float old, ref float curr )	
	{
		if( (int)old == (int)curr ) return false;
		
		_object.setValue( neuronPath, curr );
		if( texturePackRef != null )
		{
			string[] names = texturePackRef.GetNames();
			if( _object.getText( "packimage" ) != names[(int)curr] )
			{
				_object.setValue( "packimage", names[(int)curr] );
			}
		}
		else
		{
			Debug.LogWarning( "Texture Pack Is NULL!" );
		}

		old = curr;
		return true;
	}

	/// <summary>
	/// Only keeps the twin clip equal to the field and reports whether it changed; animRefName is
	/// not read.
	/// </summary>
	private bool UpdateAnimation( string animRefName, ref AnimationClip old, ref AnimationClip curr )		
	{
		bool result = old != curr;
		old = curr;
		return result;
	}

	/// <summary>
	/// Play mode only. Replaces any existing Animation component with a fresh one and registers
	/// each non-null cached clip under its AnimationName. With no clips at all, the component is
	/// left as it is.
	/// </summary>
	private void ConfigureAnimation() 
	{
		if( Application.isPlaying == false ) return;

		// Set up the animation state for the button
		if( _guiAnimation == null
		   && _onOverAnimation == null
		   && _onLeaveAnimation == null
		   && _onPressAnimation == null
		   && _onReleaseAnimation == null
		   && _onHeldAnimation == null
		  )
		{
			return;
		}

		if( animation != null )
		{
			DestroyImmediate( animation ); // This is to clean up animation components added in editor (i.e. 'AnimationClip Preview'
		}
		gameObject.AddComponent<Animation>();

		if( _onOverAnimation != null )
		{
			animation.AddClip( _onOverAnimation, AnimationName( _onOverAnimation ) );
		}
		
		if( _onLeaveAnimation != null )
		{
			animation.AddClip( _onLeaveAnimation, AnimationName( _onLeaveAnimation ) );
		}
		
		if( _onPressAnimation != null )
		{
			animation.AddClip( _onPressAnimation, AnimationName( _onPressAnimation ) );
		}
		
		if( _onReleaseAnimation != null )
		{
			animation.AddClip( _onReleaseAnimation, AnimationName( _onReleaseAnimation ) );
		}
		
		if( _onHeldAnimation != null )
		{
			animation.AddClip( _onHeldAnimation, AnimationName( _onHeldAnimation ) );
		}
		
		if( _guiAnimation != null )
		{
			animation.AddClip( _guiAnimation, AnimationName( _guiAnimation ) );
		}
	}

	/// <summary>
	/// Null when there is no parent transform or when the parent has no GUIEd_Object.
	/// </summary>
	public GUIEd_Object parent {
		get { return transform.parent != null ? transform.parent.GetComponent<GUIEd_Object>() : null; }
	}
	
	/// <summary>
	/// Joins GameObject names up the chain of GUIEd_Object parents, for example "Menu/Panel/Play";
	/// the chain ends at the first parent without the component.
	/// </summary>
	public string path { get { return ( parent == null ? string.Empty : parent.path + "/" ) + name; } }
}
