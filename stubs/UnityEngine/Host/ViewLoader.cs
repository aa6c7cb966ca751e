// ViewLoader: part of the Unity engine stand-in. In Unity a screen is a prefab, made in the editor; here a prefab is a
// small XML file of the stand-in's own, `<name>.view` in a Resources folder, which Resources.Load turns into a prefab
// (a GameObject tree outside the scene) for Instantiate to copy. The format:
//
//   <view>
//     <object name="Intro" [active="false"] [tag="T"] [layer="8"] [position="x y z"]>   a GameObject; nested <object>s are its children
//       <component type="ClassName">          a component, added by its class name (the engine's or the game's)
//         <field name="f" value="text"/>      a field set from text: a number, true/false, a string, an enum's name,
//                                             "x y z" for a Vector3, "x y" for a Vector2, "r g b a" for a Color
//         <field name="f" ref="a/b"/>         the object at that path under the view's root object ("" is the root itself);
//                                             a field of a Component type gets that object's component of the field's type
//         <field name="f" asset="Name"/>      an asset (AudioClip, Texture, AnimationClip, ...) of the field's type with that
//                                             name: art and sound are blank placeholders here
//         <field name="f">                    an array or a List: one <item> for each element, each with value=, ref= or fields;
//           <item ref="a/c"/>                 a [Serializable] class (the field, or an item): its own nested <field>s
//         </field>
//       </component>
//     </object>
//   </view>
//
// Fields may be public or not, on the class or its bases. Nothing else is read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace UnityEngine
{
	internal static class ViewLoader
	{
		private const BindingFlags _cFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static GameObject Load(string text)
		{
			XElement view = XElement.Parse(text);
			XElement rootElement = view.Element("object");
			List<KeyValuePair<Component, XElement>> components = new List<KeyValuePair<Component, XElement>>();
			GameObject root = Build(rootElement, null, components);
			foreach (KeyValuePair<Component, XElement> pair in components)
			{
				foreach (XElement field in pair.Value.Elements("field"))
				{
					SetField(pair.Key, field, root);
				}
			}
			return root;
		}

		private static GameObject Build(XElement element, Transform parent, List<KeyValuePair<Component, XElement>> components)
		{
			GameObject go = new GameObject((string)element.Attribute("name") ?? "GameObject", false);
			go._activeSelf = (string)element.Attribute("active") != "false";
			go.tag = (string)element.Attribute("tag") ?? go.tag;
			go.layer = (int?)element.Attribute("layer") ?? 0;
			if (parent != null)
			{
				go.transform.SetParent(parent, false);
			}
			string position = (string)element.Attribute("position");
			if (position != null)
			{
				go.transform.localPosition = (Vector3)Parse(position, typeof(Vector3));
			}
			foreach (XElement c in element.Elements("component"))
			{
				string type = (string)c.Attribute("type");
				Component component = go.AddComponent(type);
				if (component != null)
				{
					components.Add(new KeyValuePair<Component, XElement>(component, c));
				}
			}
			foreach (XElement child in element.Elements("object"))
			{
				Build(child, go.transform, components);
			}
			return go;
		}

		private static void SetField(object target, XElement field, GameObject root)
		{
			string name = (string)field.Attribute("name");
			FieldInfo info = null;
			for (Type t = target.GetType(); t != null && info == null; t = t.BaseType)
			{
				info = t.GetField(name, _cFlags | BindingFlags.DeclaredOnly);
			}
			if (info == null)
			{
				Debug.LogError("ViewLoader::SetField - " + target.GetType().Name + " has no field '" + name + "'");
				return;
			}
			info.SetValue(target, Value(field, info.FieldType, root));
		}

		private static object Value(XElement element, Type type, GameObject root)
		{
			string reference = (string)element.Attribute("ref");
			if (reference != null)
			{
				Transform found = reference.Length == 0 ? root.transform : root.transform.Find(reference);
				if (found == null)
				{
					Debug.LogError("ViewLoader::Value - no object at '" + reference + "' in view " + root.name);
					return null;
				}
				return type.IsAssignableFrom(typeof(GameObject)) ? (object)found.gameObject : found.gameObject.GetComponent(type);
			}
			string asset = (string)element.Attribute("asset");
			if (asset != null)
			{
				Object placeholder = (Object)Activator.CreateInstance(type, true);
				placeholder.name = asset;
				return placeholder;
			}
			string value = (string)element.Attribute("value");
			if (value != null)
			{
				return Parse(value, type);
			}
			if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
			{
				Type itemType = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				IList items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
				foreach (XElement item in element.Elements("item"))
				{
					items.Add(Value(item, itemType, root));
				}
				if (!type.IsArray)
				{
					return items;
				}
				Array array = Array.CreateInstance(itemType, items.Count);
				items.CopyTo(array, 0);
				return array;
			}
			object instance = type.GetConstructor(_cFlags, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
			foreach (XElement field in element.Elements("field"))
			{
				SetField(instance, field, root);
			}
			return instance;
		}

		private static object Parse(string text, Type type)
		{
			if (type == typeof(string))
			{
				return text;
			}
			if (type.IsEnum)
			{
				return Enum.Parse(type, text);
			}
			string[] parts = text.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			Func<int, float> f = i => float.Parse(parts[i], CultureInfo.InvariantCulture);
			if (type == typeof(Vector3))
			{
				return new Vector3(f(0), f(1), f(2));
			}
			if (type == typeof(Vector2))
			{
				return new Vector2(f(0), f(1));
			}
			if (type == typeof(Color))
			{
				return new Color(f(0), f(1), f(2), parts.Length > 3 ? f(3) : 1.0f);
			}
			return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}
	}
}
