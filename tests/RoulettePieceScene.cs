// The Roulette and Piece pages of the Menu scene (MenuScene) and the prefabs those pages load, stood in at their
// Resources paths. Each serialized object field is filled with a child object carrying its type, as the saved
// prefab does; the few fields whose objects need more components or a tween's handler get them by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class RoulettePieceScene
{
	static readonly Assembly App = typeof(MenuControl).Assembly;

	/// <summary>The roulette page (with its curtain) and the counter prefab it loads.</summary>
	public static void UseRoulettePage()
	{
		Resources.SetAsset("Prefabs/Common/TimeLeftCounter", Prefab<TimeLeftCounter>("TimeLeftCounter", null));
		Resources.SetAsset("Prefabs/SceneMenu/Roulette/PnlRoulette", Prefab<PnlRouletteControl>("PnlRoulette", page =>
		{
			page.gameObject.AddComponent<UIPanel>();
			foreach (WgtRoulleteControl wheel in Give(page, "wgtRouletteControl", typeof(WgtRoulleteControl)))
			{
				foreach (Component hit in Give(wheel, "hitEffect", typeof(WgtRouletteHitEffect)))
					foreach (string f in new[] { "hitEffectA", "hitEffectB_sclUP", "hitEffectB_flash" }) Give(hit, f, typeof(UISprite));
				Give(wheel, "hitParticleEffect", typeof(ParticleSystem));
				Give(wheel, "flashEffectObj", typeof(UISprite));
				Give(wheel, "sprRouletteBoard", typeof(UISprite));
				for (int i = 0; i < 8; i++)
				{
					GameObject cover = MenuScene.Child(wheel.gameObject, "SprItemCover" + i);
					cover.AddComponent<UISprite>();
					cover.AddComponent<SprItemCover>();
				}
			}
			Give(page, "wgtSpecialTime", typeof(TweenPosition), typeof(TweenAlpha));
			Give(page, "wgtStartbtn", typeof(TweenPosition));
			Give(page, "gridCenterGo", typeof(UIGrid));
			Give(page, "centerCharacterObj", typeof(UISprite));
			Give(page, "flashEffectObj", typeof(UISprite));
			Give(page, "finishEffectObj", typeof(ParticleSystem));
			((TweenAlpha)Give(page, "fadeEffectObj", typeof(TweenAlpha), typeof(UISprite))[0]).onFinished.Add(new EventDelegate(page, "OnFinishedFade"));
			PnlCurtainManager curtain = MenuScene.Child(page.gameObject, "PnlCurtain").AddComponent<PnlCurtainManager>();
			Wire(curtain);
			Give(curtain, "starParticleObj", typeof(ParticleSystem));
		}));
	}

	/// <summary>The piece page and the prefabs it loads: PieceManager, PieceBase, PieceTapEffect and EffectGetR.</summary>
	public static void UsePiecePage()
	{
		Resources.SetAsset("Prefabs/SceneMenu/Piece/PnlPiece", Prefab<PnlPieceControl>("PnlPiece", page =>
		{
			page.gameObject.AddComponent<UIPanel>();
			page.gameObject.AddComponent<TimeLeftCounter>();
			// The card holder sits inside the scroll view, so centring on a card moves the view.
			Component view = Give(page, "obj_scrollView", typeof(UIPanel))[0];
			Give(page, "centerOn_ScrollView", typeof(UICenterOnChild))[0].transform.parent = view.transform;
			Give(page, "ObjSlider_Left", typeof(UISprite));
			Give(page, "ObjSlider_Right", typeof(UISprite));
			Give(page, "sprGpiece", typeof(UIButton));
		}));
		Resources.SetAsset("Prefabs/SceneMenu/Piece/PieceManager", Prefab<PieceManager>("PieceManager", null));
		Resources.SetAsset("Prefabs/SceneMenu/Piece/PieceBase", Prefab<PieceBase>("PieceBase", null));
		Resources.SetAsset("Prefabs/SceneMenu/Piece/PieceTapEffect", Prefab<Component>("PieceTapEffect", null, typeof(ParticleSystem)));
		Resources.SetAsset("Prefabs/SceneMenu/Piece/EffectGetR", Prefab<EffectGetR>("EffectGetR", e =>
		{
			e.gameObject.AddComponent<UIPanel>();
			Give(e, "pnlCardHoleder", typeof(UIPanel));
		}));
	}

	/// <summary>A prefab (an object of no scene) with the component, its fields filled.</summary>
	static GameObject Prefab<T>(string name, Action<T> setup, Type type = null) where T : Component
	{
		GameObject go = Resources.CreatePrefab(name);
		T c = (T)go.AddComponent(type ?? typeof(T));
		Wire(c);
		setup?.Invoke(c);
		return go;
	}

	/// <summary>Fills each empty serialized field (or array slot) of an object type with a child carrying that type.</summary>
	static void Wire(Component c)
	{
		for (Type t = c.GetType(); t != null && t.Assembly == App; t = t.BaseType)
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsDefined(typeof(HideInInspector))) continue;
				if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
				if (f.FieldType.IsArray && f.GetValue(c) is Array a)
				{
					for (int i = 0; i < a.Length; i++)
						if (a.GetValue(i) == null) a.SetValue(Make(c.gameObject, f.Name + i, f.FieldType.GetElementType()), i);
				}
				else if (f.GetValue(c) == null)
					f.SetValue(c, Make(c.gameObject, f.Name, f.FieldType));
			}
	}

	static object Make(GameObject parent, string name, Type type)
	{
		if (type == typeof(GameObject)) return MenuScene.Child(parent, name);
		if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
		Component c = MenuScene.Child(parent, name).AddComponent(type);
		if (type.Assembly == App) Wire(c);
		return c;
	}

	/// <summary>Adds the components to the object(s) a field holds; returns those of the first type.</summary>
	static List<Component> Give(Component owner, string field, params Type[] types)
	{
		object value = owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
		var added = new List<Component>();
		foreach (object o in value is Array a ? a.Cast<object>() : new[] { value })
		{
			GameObject go = o is Component oc ? oc.gameObject : (GameObject)o;
			foreach (Type type in types)
			{
				Component c = go.GetComponent(type) ?? go.AddComponent(type);
				if (c is UITweener tween) tween.enabled = false;
				if (type.Assembly == App) Wire(c);
				if (type == types[0]) added.Add(c);
			}
		}
		return added;
	}
}
