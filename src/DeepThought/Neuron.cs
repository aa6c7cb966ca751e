/*
 * Builds and manages a tree of named, typed nodes that can be filled from XML or JSON, read and
 * written through slash-separated paths, serialized back to XML and merged with new XML. The
 * constructor attaches a node to its parent and then builds child elements through
 * NeuronFactoryStore, so the element name picks each child's class. Each node's Value reports
 * changes back through onValueChanged, which bubbles a relative path up the ancestors' onChange.
 * Messages travel through message and deliver, calling onMessage top-down, while kill and Dispose
 * mark a subtree dead so later deliveries and change reports skip it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace DeepThought
{
	// A named, typed node of the data and message tree, with an optional value and ordered children.
	public class Neuron : IEnumerable<Neuron>, IDisposable
	{
		#region Constants
		public const string INITIALISE_STRING = "initialise";
		public const string TICK_STRING = "tick";

		internal const string PLAIN_TYPE = "Neuron";
		internal const string PROPAGATE_DOWN = "down";
		/// <summary>
		/// The type code passed to onChange(int, Neuron) for each neuron of a killed subtree; it is
		/// the only code sent by this class.
		/// </summary>
		internal const int CHANGE_REMOVED = 1;

		private const string NAME_ATTRIBUTE = "name";
		private const string VALUE_ATTRIBUTE = "value";
		private const string PROPAGATE_ATTRIBUTE = "propagate";
		private const string RELAY_ATTRIBUTE = "relay";
		private const char PATH_SEPARATOR = '/';
		/// <summary>
		/// A path segment starting with this searches all descendants breadth-first instead of only
		/// the direct children, e.g. "++speed".
		/// </summary>
		private const string DESCENDANT_PREFIX = "++";
		#endregion

		#region Private Variables
		private Neuron _parent = null;
		private List<Neuron> _children = new List<Neuron>();
		private string _name;
		private string _type;
		private Value _value = null;
		private string _propagate;
		private string _relay;
		/// <summary>
		/// Cleared by kill through notifyRemoved and never set back; dead neurons ignore messages
		/// and value changes.
		/// </summary>
		private bool _alive = true;
		#endregion

		#region Constructors
		// Attaches the neuron to parent and builds its children from the XML before returning.
		public Neuron(Neuron parent, CreationParameters parameters)
		{
			// A null parameters object gives a neuron with an empty name, no value and a type from
			// defaultType.
			if (parameters == null)
			{
				parameters = new CreationParameters();
			}

			XElement xml = parameters.xml;
			// Explicit parameters win over XML attributes; a neuron with neither gets an empty
			// name, never null.
			_name = parameters.name ?? getAttribute(xml, NAME_ATTRIBUTE) ?? string.Empty;
			// defaultType runs inside the constructor, but GetType already returns the derived
			// class, so subclasses get their own type name.
			_type = parameters.type ?? (xml != null ? XmlConvert.DecodeName(xml.Name.LocalName) : defaultType());
			_propagate = getAttribute(xml, PROPAGATE_ATTRIBUTE);
			_relay = getAttribute(xml, RELAY_ATTRIBUTE);

			// Precedence is explicit value, then the value attribute, then trimmed element text.
			// The Value constructor does not call changed, so building reports no change.
			string valueText = parameters.value ?? getAttribute(xml, VALUE_ATTRIBUTE) ?? getElementText(xml);
			if (valueText != null)
			{
				_value = new Value(this, valueText);
			}

			// The parent link is made before build, so getPath and getRoot of descendants created
			// by build already reach through parent.
			if (parent != null)
			{
				// Children are appended, so they keep creation order; duplicate names are allowed
				// and name lookups return the first.
				parent._children.Add(this);
				_parent = parent;
			}

			if (xml != null)
			{
				build(xml);
			}
		}
		#endregion

		#region Properties
		public bool Alive
		{
			get { return _alive; }
		}

		public int numChildren
		{
			get { return _children.Count; }
		}

		// The own value as text; null when the neuron has no value.
		public string Text
		{
			get { return _value == null ? null : _value.getText(); }
			// Setters create the Value when it is missing and always report a change, even when
			// the new content equals the old.
			set { getValue(true).setText(value); }
		}

		public float Number
		{
			// A missing value reads as 0 here and as false in Boolean, so check Value for null to
			// tell absence from zero or false.
			get { return _value == null ? 0f : _value.getNumber(); }
			set { getValue(true).setNumber(value); }
		}

		public bool Boolean
		{
			get { return _value != null && _value.getBoolean(); }
			set { getValue(true).setBoolean(value); }
		}

		// The own value; null when the neuron has none.
		public Value Value
		{
			get { return _value; }
		}

		internal string propagate
		{
			get { return _propagate; }
			set { _propagate = value; }
		}

		internal string relay
		{
			get { return _relay; }
			set { _relay = value; }
		}
		#endregion

		#region Identity
		public string getName()
		{
			return _name;
		}

		public void setName(string name)
		{
			_name = name ?? string.Empty;
		}

		public string getType()
		{
			return _type;
		}

		// The path from the root, without the root's own name ("" for the root).
		public string getPath()
		{
			if (_parent == null)
			{
				return string.Empty;
			}
			string parentPath = _parent.getPath();
			// Each ancestor adds its name: root "app" with child "ui" holding "score" gives
			// "ui/score" for score and "ui" for ui.
			return parentPath.Length == 0 ? _name : parentPath + PATH_SEPARATOR + _name;
		}

		public Neuron getParent()
		{
			return _parent;
		}

		public Neuron getRoot()
		{
			Neuron root = this;
			while (root._parent != null)
			{
				root = root._parent;
			}
			return root;
		}
		#endregion

		#region Lookup
		public Neuron getChild(string name)
		{
			return getChild(name, false);
		}

		public Neuron getChild(string name, bool create)
		{
			// Only direct children are searched, by exact, case-sensitive name.
			Neuron child = tryGetChild(name);
			if (child == null)
			{
				if (create)
				{
					// A missing child is created as a plain neuron; without create, a warning is
					// logged and null returned.
					return addChild(name);
				}
				Debug.LogWarning("Neuron::getChild - '" + getPath() + "' has no child '" + name + "'");
			}
			return child;
		}

		public Neuron tryGetChild(string name)
		{
			foreach (Neuron child in _children)
			{
				if (child._name == name)
				{
					return child;
				}
			}
			return null;
		}

		public Neuron getNeuron(string path)
		{
			Neuron neuron = find(path);
			if (neuron == null)
			{
				Debug.LogWarning("Neuron::getNeuron - can't find '" + path + "' from '" + getPath() + "'");
			}
			return neuron;
		}

		// Paths: "a/b" relative, "++name" a descendant at any depth; from the root a leading root name is skipped.
		public Neuron tryGetNeuron(string path)
		{
			return find(path);
		}
		#endregion

		#region Children
		public void getChildren(List<Neuron> children)
		{
			// Appends to the caller's list without clearing it.
			children.AddRange(_children);
		}

		public IEnumerator<Neuron> GetEnumerator()
		{
			// a copy, so that children can be added or killed while enumerating
			return new List<Neuron>(_children).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public Neuron addChild(string name)
		{
			// Always plain-typed; the three-argument overload picks a registered type.
			return new NeuronEx(this, new CreationParameters(name, PLAIN_TYPE, null));
		}

		public Neuron addChild(string name, string value)
		{
			return new NeuronEx(this, new CreationParameters(name, PLAIN_TYPE, value));
		}

		// A child of a registered type, e.g. addChild("requirement", "r1", "false").
		public Neuron addChild(string type, string name, string value)
		{
			// Goes through NeuronFactoryStore, so an unregistered type falls back to the "default"
			// factory or to a plain Neuron.
			return NeuronFactoryStore.create(type, this, new CreationParameters(name, type, value));
		}

		// A child built from XML; param reaches its CreationParameters.
		public Neuron add(string xml, object param)
		{
			// Empty or invalid XML is logged by parse and yields null without adding anything.
			XElement element = parse(xml, "add");
			if (element == null)
			{
				return null;
			}
			return NeuronFactoryStore.create(XmlConvert.DecodeName(element.Name.LocalName), this, new CreationParameters(element, param));
		}

		// Moves neuron (with its subtree) under this one.
		public Neuron add(Neuron neuron)
		{
			if (neuron == null)
			{
				return null;
			}
			// Walks from this neuron up to the root; meeting neuron means it is this or an
			// ancestor, and adding it would make a cycle.
			for (Neuron ancestor = this; ancestor != null; ancestor = ancestor._parent)
			{
				if (ancestor == neuron)
				{
					Debug.LogError("Neuron::add - can't add '" + neuron.getName() + "' under its own descendant");
					return null;
				}
			}
			if (neuron._parent != null)
			{
				// Detached from the old parent first, so it is never listed under two parents.
				neuron._parent._children.Remove(neuron);
			}
			neuron._parent = this;
			_children.Add(neuron);
			return neuron;
		}

		// Turns JSON into a child subtree: objects by key, arrays by index, scalars as values.
		public Neuron addJson(string name, string json)
		{
			JsonDocument document;
			try
			{
				// Parsing comes before the child is added, so bad JSON leaves the tree unchanged.
				document = JsonDocument.Parse(json);
			}
			catch (JsonException e)
			{
				Debug.LogError("Neuron::addJson - bad JSON for '" + name + "': " + e.Message);
				return null;
			}

			Neuron node = addChild(name);
			using (document)
			{
				fillFromJson(node, document.RootElement);
			}
			return node;
		}
		#endregion

		#region Values
		public Value getValue()
		{
			return _value;
		}

		public Value getValue(bool create)
		{
			// A created Value starts with null text of kind Text, and creating it reports no
			// change.
			if (_value == null && create)
			{
				_value = new Value(this, (string)null);
			}
			return _value;
		}

		public string getText(string path)
		{
			// Uses find rather than getNeuron, so a missing path gives null here (0 and false in
			// the two methods below) with no warning.
			Neuron neuron = find(path);
			return neuron == null ? null : neuron.Text;
		}

		public float getNumber(string path)
		{
			Neuron neuron = find(path);
			return neuron == null ? 0f : neuron.Number;
		}

		public bool getBoolean(string path)
		{
			Neuron neuron = find(path);
			return neuron != null && neuron.Boolean;
		}

		// setValue creates the neurons on the path that are missing.
		public void setValue(string path, float value)
		{
			findOrCreate(path).Number = value;
		}

		public void setValue(string path, int value)
		{
			// Goes through Value.Int, so the value becomes a Number, like the float overload.
			findOrCreate(path).getValue(true).Int = value;
		}

		public void setValue(string path, string value)
		{
			findOrCreate(path).Text = value;
		}
		#endregion

		#region Messages
		public virtual void onMessage(Neuron messageItem, Neuron resultItem)
		{
		}

		// Calls onMessage here and, when the message propagates "down", on every descendant; a disposed message stops.
		public Neuron message(Neuron messageItem)
		{
			if (messageItem == null)
			{
				return null;
			}
			// A fresh, unparented "result" neuron collects the handlers' answers and is returned
			// even when nothing answered.
			Neuron resultItem = new Neuron(null, new CreationParameters("result", PLAIN_TYPE, null));
			deliver(messageItem, resultItem);
			return resultItem;
		}

		public Neuron message(string xml)
		{
			// The XML root element picks the message class through the factory; bad XML returns
			// null without delivering anything.
			Neuron messageItem = generate(xml, null);
			return messageItem == null ? null : message(messageItem);
		}
		#endregion

		#region Changes
		// Called with the path of a changed descendant ("child/grandchild.Number"); true = handled, stop bubbling.
		public virtual bool onChange(string path)
		{
			return false;
		}

		// Called with CHANGE_REMOVED (1) on every neuron of a subtree that is killed.
		public virtual void onChange(int type, Neuron neuron)
		{
		}
		#endregion

		#region Merge and Serialize
		// Merges by child name. A root without a name (or with this one's) merges into this neuron, otherwise into the child of that name.
		public void merge(string xml)
		{
			XElement element = parse(xml, "merge");
			if (element != null)
			{
				mergeRoot(element);
			}
		}

		public void merge(Neuron neuron)
		{
			if (neuron != null)
			{
				// Goes through the XML form, so a reference value arrives as its path text.
				mergeRoot(neuron.toXml());
			}
		}

		public string serialize()
		{
			return toXml().ToString(SaveOptions.DisableFormatting);
		}

		public static Neuron generate(string xml, object param)
		{
			XElement element = parse(xml, "generate");
			if (element == null)
			{
				return null;
			}
			// Built with no parent, so the result is a detached tree owned by the caller.
			return NeuronFactoryStore.create(XmlConvert.DecodeName(element.Name.LocalName), null, new CreationParameters(element, param));
		}
		#endregion

		#region Lifetime
		// Removes the neuron from its parent; every neuron of the subtree gets onChange(1, this) and dies.
		public void kill()
		{
			// A second kill, or a kill on a neuron already marked dead by an ancestor's kill, does
			// nothing.
			if (!_alive)
			{
				return;
			}
			if (_parent != null)
			{
				// Only the top neuron is detached; the killed subtree keeps its inner parent and
				// child links, but each member is marked dead.
				_parent._children.Remove(this);
				_parent = null;
			}
			notifyRemoved(this);
		}

		public virtual void Dispose()
		{
			kill();
			// Children are already dead from kill, so their own kill returns at once; Dispose then
			// clears and releases each level depth-first.
			foreach (Neuron child in _children.ToArray())
			{
				child.Dispose();
			}
			_children.Clear();
			if (_value != null)
			{
				_value.release();
			}
		}
		#endregion

		#region Internal Methods
		internal void setValueObject(Value value)
		{
			_value = value;
		}

		// Called by the own Value when it changes: change refs first, then onChange up the ancestors until one handles it.
		internal void onValueChanged(string kind)
		{
			// A dead neuron reports nothing, neither to change refs nor to ancestors.
			if (!_alive)
			{
				return;
			}

			notifyChangeRefs(kind);

			// The path grows one name per level: b under a under the root, set to a number, gives
			// a "b.Number" and then the root "a/b.Number", stopping at the first ancestor that
			// returns true or at a dead one.
			string path = _name + "." + kind;
			for (Neuron ancestor = _parent; ancestor != null && ancestor._alive; ancestor = ancestor._parent)
			{
				if (ancestor.onChange(path))
				{
					break;
				}
				path = ancestor._name + PATH_SEPARATOR + path;
			}
		}

		internal virtual void notifyChangeRefs(string kind)
		{
		}

		internal XElement toXml()
		{
			// The type becomes the element name, encoded so that types not valid as XML names
			// still serialize; the constructor decodes it back.
			XElement xml = new XElement(XmlConvert.EncodeLocalName(_type));
			if (_name.Length > 0)
			{
				xml.SetAttributeValue(NAME_ATTRIBUTE, _name);
			}
			// Written through getText, so numbers come out formatted, booleans as "true"/"false"
			// and references as the target's path.
			if (_value != null && _value.getText() != null)
			{
				xml.SetAttributeValue(VALUE_ATTRIBUTE, _value.getText());
			}
			if (_propagate != null)
			{
				xml.SetAttributeValue(PROPAGATE_ATTRIBUTE, _propagate);
			}
			if (_relay != null)
			{
				xml.SetAttributeValue(RELAY_ATTRIBUTE, _relay);
			}
			foreach (Neuron child in _children)
			{
				xml.Add(child.toXml());
			}
			return xml;
		}

		internal static XElement parse(string xml, string caller)
		{
			if (string.IsNullOrEmpty(xml))
			{
				Debug.LogError("Neuron::" + caller + " - no XML given");
				return null;
			}
			try
			{
				// A leading byte order mark or whitespace is stripped first, since text before an
				// XML declaration makes parsing fail.
				return XDocument.Parse(xml.TrimStart('\uFEFF', ' ', '\t', '\r', '\n')).Root;
			}
			catch (XmlException e)
			{
				Debug.LogError("Neuron::" + caller + " - bad XML: " + e.Message);
				return null;
			}
		}
		#endregion

		#region Private Methods
		private string defaultType()
		{
			Type neuronClass = GetType();
			if (neuronClass == typeof(Neuron) || neuronClass == typeof(NeuronEx))
			{
				return PLAIN_TYPE;
			}
			return NeuronFactoryStore.findType(neuronClass) ?? neuronClass.Name;
		}

		private static bool isReserved(string attributeName)
		{
			// These four attributes configure the neuron itself and are never turned into
			// children.
			return attributeName == NAME_ATTRIBUTE || attributeName == VALUE_ATTRIBUTE || attributeName == PROPAGATE_ATTRIBUTE || attributeName == RELAY_ATTRIBUTE;
		}

		private static string getAttribute(XElement xml, string name)
		{
			if (xml == null)
			{
				return null;
			}
			XAttribute attribute = xml.Attribute(name);
			return attribute == null ? null : attribute.Value;
		}

		// <a>5</a> holds the value 5.
		private static string getElementText(XElement xml)
		{
			if (xml == null || xml.HasElements)
			{
				return null;
			}
			// Whitespace-only text counts as no value.
			string text = xml.Value.Trim();
			return text.Length == 0 ? null : text;
		}

		// Other attributes become value children; child elements are built through the factory.
		private void build(XElement xml)
		{
			// Attribute children are created before element children, so they come first in child
			// order and in serialized output; only the local name is used.
			foreach (XAttribute attribute in xml.Attributes())
			{
				string attributeName = attribute.Name.LocalName;
				if (attribute.IsNamespaceDeclaration || isReserved(attributeName))
				{
					continue;
				}
				new NeuronEx(this, new CreationParameters(attributeName, PLAIN_TYPE, attribute.Value));
			}

			foreach (XElement element in xml.Elements())
			{
				NeuronFactoryStore.create(XmlConvert.DecodeName(element.Name.LocalName), this, new CreationParameters(element, null));
			}
		}

		private Neuron find(string path)
		{
			if (path == null)
			{
				return null;
			}

			// Empty segments are dropped, so "a//b", "/a/b" and "a/b/" all equal "a/b", and an
			// empty path returns this neuron.
			string[] segments = path.Split(PATH_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
			int first = 0;
			// On a root only, a path may start with the root's own name: root "app" resolves
			// "app/ui" like "ui", unless it has a child also named "app".
			if (_parent == null && segments.Length > 0 && _name.Length > 0 && segments[0] == _name && tryGetChild(_name) == null)
			{
				first = 1;
			}

			Neuron current = this;
			// A missing segment makes current null and ends the walk with null.
			for (int i = first; i < segments.Length && current != null; i++)
			{
				current = current.findSegment(segments[i]);
			}
			return current;
		}

		private Neuron findSegment(string segment)
		{
			if (segment.StartsWith(DESCENDANT_PREFIX))
			{
				return findDescendant(segment.Substring(DESCENDANT_PREFIX.Length));
			}
			return tryGetChild(segment);
		}

		// Breadth first, so the shallowest match wins.
		private Neuron findDescendant(string name)
		{
			// Starts from the children, so this neuron never matches itself. With children x
			// (holding b) and b, the queue visits x, then b, and returns the direct child b before
			// x/b.
			Queue<Neuron> queue = new Queue<Neuron>(_children);
			while (queue.Count > 0)
			{
				Neuron neuron = queue.Dequeue();
				if (neuron._name == name)
				{
					return neuron;
				}
				foreach (Neuron child in neuron._children)
				{
					queue.Enqueue(child);
				}
			}
			return null;
		}

		private Neuron findOrCreate(string path)
		{
			Neuron current = this;
			// A missing segment is added as a plain child; a "++name" segment that finds nothing
			// adds name as a direct child of the current neuron.
			string[] segments = path.Split(PATH_SEPARATOR, StringSplitOptions.RemoveEmptyEntries);
			foreach (string segment in segments)
			{
				Neuron next = current.findSegment(segment);
				if (next == null)
				{
					string name = segment.StartsWith(DESCENDANT_PREFIX) ? segment.Substring(DESCENDANT_PREFIX.Length) : segment;
					next = current.addChild(name);
				}
				current = next;
			}
			return current;
		}

		private void deliver(Neuron messageItem, Neuron resultItem)
		{
			// A dead target, or a message killed by an earlier handler, ends delivery on this
			// branch.
			if (!_alive || !messageItem._alive)
			{
				return;
			}

			onMessage(messageItem, resultItem);

			if (messageItem._propagate != PROPAGATE_DOWN)
			{
				return;
			}

			// The walk runs on a snapshot, so children added during delivery are not visited, and
			// the parent check skips children moved away or killed by an earlier handler.
			foreach (Neuron child in _children.ToArray())
			{
				if (!messageItem._alive)
				{
					return;
				}
				if (child._parent == this)
				{
					child.deliver(messageItem, resultItem);
				}
			}
		}

		private void notifyRemoved(Neuron removed)
		{
			// Each neuron is notified before it is marked dead, parents before children, always
			// with the top killed neuron as argument.
			onChange(CHANGE_REMOVED, removed);
			_alive = false;
			foreach (Neuron child in _children.ToArray())
			{
				child.notifyRemoved(removed);
			}
		}

		private void mergeRoot(XElement xml)
		{
			string name = getAttribute(xml, NAME_ATTRIBUTE);
			// A nameless root element, or one named like this neuron, merges into this neuron
			// itself.
			if (string.IsNullOrEmpty(name) || name == _name)
			{
				mergeElement(xml);
				return;
			}

			Neuron child = tryGetChild(name);
			if (child == null)
			{
				NeuronFactoryStore.create(XmlConvert.DecodeName(xml.Name.LocalName), this, new CreationParameters(xml, null));
			}
			else
			{
				child.mergeElement(xml);
			}
		}

		private void mergeElement(XElement xml)
		{
			// Element text counts only when the element has no child elements; assign keeps a
			// number or boolean kind when the text fits it.
			string valueText = getAttribute(xml, VALUE_ATTRIBUTE) ?? getElementText(xml);
			if (valueText != null)
			{
				getValue(true).assign(valueText);
			}
			// A missing propagate or relay attribute keeps the current setting instead of clearing
			// it.
			_propagate = getAttribute(xml, PROPAGATE_ATTRIBUTE) ?? _propagate;
			_relay = getAttribute(xml, RELAY_ATTRIBUTE) ?? _relay;

			foreach (XAttribute attribute in xml.Attributes())
			{
				string attributeName = attribute.Name.LocalName;
				if (attribute.IsNamespaceDeclaration || isReserved(attributeName))
				{
					continue;
				}
				// An attribute updates the value of the first child of that name, or creates a
				// plain child.
				Neuron child = tryGetChild(attributeName);
				if (child == null)
				{
					new NeuronEx(this, new CreationParameters(attributeName, PLAIN_TYPE, attribute.Value));
				}
				else
				{
					child.getValue(true).assign(attribute.Value);
				}
			}

			foreach (XElement element in xml.Elements())
			{
				string childName = getAttribute(element, NAME_ATTRIBUTE);
				// Elements without a name attribute never match, so merging them always appends
				// new children; a matched child keeps its own type.
				Neuron child = string.IsNullOrEmpty(childName) ? null : tryGetChild(childName);
				if (child == null)
				{
					NeuronFactoryStore.create(XmlConvert.DecodeName(element.Name.LocalName), this, new CreationParameters(element, null));
				}
				else
				{
					child.mergeElement(element);
				}
			}
		}

		private static void fillFromJson(Neuron node, JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					foreach (JsonProperty property in element.EnumerateObject())
					{
						// Object keys become child names in document order; duplicate keys give
						// duplicate children.
						fillFromJson(node.addChild(property.Name), property.Value);
					}
					break;

				case JsonValueKind.Array:
					int index = 0;
					foreach (JsonElement item in element.EnumerateArray())
					{
						// Array items are named by index: [10, 20] gives children "0" and "1".
						fillFromJson(node.addChild(index.ToString()), item);
						index++;
					}
					break;

				case JsonValueKind.String:
					// Values are stored as text through the constructor, which reports no change;
					// numbers keep their raw text (e.g. "1.50") until read as numbers, and JSON
					// null leaves no value.
					node._value = new Value(node, element.GetString());
					break;

				case JsonValueKind.Number:
					node._value = new Value(node, element.GetRawText());
					break;

				case JsonValueKind.True:
				case JsonValueKind.False:
					node._value = new Value(node, element.ValueKind == JsonValueKind.True ? "true" : "false");
					break;
			}
		}
		#endregion
	}
}
