using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class HelpersTests : World
{
	/// <summary>A spark prefab as the game pools it: PooledObject keeps at most 2 copies, LifespanLimiter releases each
	/// copy after 0.1 s. Copies come out active where asked; of three released, two are stored and come back on the next
	/// retains, the third is destroyed; a prefab without PooledObject is copied and destroyed on release.</summary>
	[Fact]
	public void PooledCopiesAreReusedUpToThePoolBoundAndReleasedOnesComeBack()
	{
		GameObject spark = Prefab("Spark", true), smoke = Prefab("Smoke", false);
		var first = new[] { spark.PooledRetain(new Vector3(1f, 2f, 0f)), spark.PooledRetain(),
			spark.GetComponent<LifespanLimiter>().PooledRetain(Vector3.up, Quaternion.Euler(0f, 0f, 90f)).gameObject };
		GameObject smokeCopy = smoke.PooledRetain(Vector3.right);
		Assert.Equal(3, first.Distinct().Count());
		Assert.All(first, s => Assert.True(s.activeSelf && s.GetComponent<PooledObject>().IsRetained()));
		Assert.True(first[0].transform.position == new Vector3(1f, 2f, 0f) && first[2].transform.rotation == Quaternion.Euler(0f, 0f, 90f));
		Assert.True(smokeCopy != smoke && smokeCopy.transform.position == Vector3.right);

		Frames(12);
		Assert.Equal(2, first.Count(s => s != null && !s.activeSelf));
		Assert.True(smokeCopy == null && smoke != null && spark.activeSelf);
		var again = new[] { spark.PooledRetain(new Vector3(5f, 0f, 0f)), spark.PooledRetain(), spark.PooledRetain() };
		Assert.Equal(2, again.Intersect(first).Count());
		Assert.True(again[0].activeSelf && again[0].transform.position == new Vector3(5f, 0f, 0f));
		Assert.Empty(Errors);
	}

	static GameObject Prefab(string name, bool pooled)
	{
		Engine.RegisterResource(name, () =>
		{
			var prefab = new GameObject(name);
			if (pooled) prefab.AddComponent<PooledObject>().MaxToStore = 2;
			prefab.AddComponent<LifespanLimiter>().Lifespan = 0.1f;
			return prefab;
		});
		return Resources.Load<GameObject>(name);
	}

	/// <summary>Every easing a UISimpleTranslateAnim can name, driven as MainMenuScreen skips its splash (SetProgress):
	/// the curve sits on the start at 0 and on the end at 1; at one half an In curve lags, an Out curve leads and InOut
	/// and Linear are half way.</summary>
	[Fact]
	public void EasingCurvesMeetTheirEndPointsAndFlowTheirWay()
	{
		foreach (Easing.Function function in new[] { Easing.Function.Linear, Easing.Function.Quadratic, Easing.Function.Sine })
			foreach (Easing.Flow flow in new[] { Easing.Flow.In, Easing.Flow.Out, Easing.Flow.InOut })
			{
				var go = new GameObject("Banner", typeof(RectTransform));
				var anim = go.AddComponent<UISimpleAnim>();
				var move = go.AddComponent<UISimpleTranslateAnim>();
				move.Transform = (RectTransform)go.transform;
				move.TranslateFunction = function;
				move.TranslateFlow = flow;
				move.InitialAnchoredPos = new Vector2(10f, 0f);
				move.FinalAnchoredPos = new Vector2(110f, -40f);
				anim.RunAnim();
				anim.SetProgress(0f);
				Assert.True(move.Transform.anchoredPosition == move.InitialAnchoredPos, function + " " + flow);
				anim.SetProgress(0.5f);
				float half = move.Transform.anchoredPosition.x - 60f;
				Assert.True(function == Easing.Function.Linear || flow == Easing.Flow.InOut ? Mathf.Abs(half) < 0.01f : flow == Easing.Flow.In ? half < -5f : half > 5f, function + " " + flow + " " + half);
				anim.SetProgress(1f);
				Assert.True(move.Transform.anchoredPosition == move.FinalAnchoredPos, function + " " + flow);
			}
	}

	/// <summary>A PositionLerper (quadratic, in) moving its object over 0.2 s in fixed steps: it starts from where the
	/// object was, passes the quarter mark at half time, never leaves the way, ends on the target and reports it once.</summary>
	[Fact]
	public void PositionLerperEasesToItsTargetOverItsDuration()
	{
		PositionLerper lerper = null;
		Engine.Build(() =>
		{
			lerper = new GameObject("Lerper").AddComponent<PositionLerper>();
			lerper.EasingFunction = Easing.Function.Quadratic;
			lerper.EasingFlow = Easing.Flow.In;
			lerper.transform.position = new Vector3(2f, 1f, 5f);
		});
		int completed = 0;
		lerper.LerpCompleteCallback = () => completed++;
		lerper.BeginLerp(new Vector2(12f, -9f), 0.2f);
		var path = new List<Vector2>();
		for (int i = 0; i < 20; i++)
		{
			Frames(1);
			path.Add(lerper.transform.position);
		}
		Assert.True(path[0] == new Vector2(2f, 1f));
		Assert.Contains(path, p => Vector2.Distance(p, new Vector2(4.5f, -1.5f)) < 0.01f);
		Assert.True(path.Zip(path.Skip(1), (a, b) => a.x <= b.x && a.y >= b.y).All(onward => onward));
		Assert.True(lerper.transform.position == new Vector3(12f, -9f, 5f) && completed == 1 && !lerper.IsRunning);
	}

	/// <summary>A line typed by Text_manager: the pause, speed and icon commands leave the text (the icon becomes its
	/// input's sprite, other rich text stays), and each takes effect where it stood: the pause after "Hi" despite the
	/// bold tags before it, half speed from the comma, the second pause after the icon's sprite markup.</summary>
	[Fact]
	public void DialogueCommandsAreStrippedAndApplyWhereTheyStood()
	{
		Engine.RegisterResource("AllInputVisualMaps", () =>
		{
			var z = ScriptableObject.CreateInstance<InputVisualData>();
			z.KeyboardCode = KeyCode.Z;
			z.spriteIndex = 7;
			var keyboard = ScriptableObject.CreateInstance<InputVisualMapData>();
			keyboard.InputVisuals = new[] { z };
			var all = ScriptableObject.CreateInstance<InputVisualCollection>();
			all.AllInputVisualMapData = new[] { keyboard };
			return all;
		});
		var go = new GameObject("Speech", typeof(RectTransform));
		TMP_Text text = go.AddComponent<TextMeshProUGUI>();
		var manager = go.AddComponent<Text_manager>();
		bool finished = false;
		manager.DisplayText("<b>Hi</b><pause=0.5> you<speed=0.5>, <icon=Jump><pause=0.25>!", 0f, true, false, true, null, () => finished = true);
		Assert.Equal("Hi you, \uFFFC!", new string(text.textInfo.characterInfo.Select(c => c.character).ToArray()));
		Assert.True(text.text.StartsWith("<b>Hi</b> you, ") && text.text.Contains("<sprite=7>"), text.text);

		var framesAt = new int[11];
		for (int i = 0; i < 80; i++)
		{
			Frames(1);
			framesAt[text.maxVisibleCharacters]++;
		}
		Assert.Equal(new[] { 2, 9 }, Enumerable.Range(0, 10).Where(n => framesAt[n] > 10));
		Assert.True(framesAt[4] == 2 && framesAt[8] == 4, string.Join(",", framesAt));
		Assert.True(finished && text.textInfo.characterCount == 10);
	}
}
