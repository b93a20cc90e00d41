// Job #11: the GUI widgets, in a level of their own.
using UnityEngine;
using Xunit;
using static Gui;
using static RaceLevel;
using static Xunit.Assert;

public class WidgetTests
{
	// The sheet's tile shown: tile k is coloured k / 10.
	static char Tile(AnimatedGUI anim)
	{
		return (char)('0' + Mathf.RoundToInt(((Texture2D)anim.guiTexture.texture).GetPixels(0, 0, 1, 1)[0].r * 10));
	}

	[Fact]
	public void Widgets()
	{
		Transform t = null;
		Load("Widgets", delegate { t = Make("Widgets", null).transform; t.gameObject.SetActive(true); });
		Button button = Add<Button>("Button", t);
		int ups = 0;
		button.ButtonUp += delegate { ups++; };
		Host.Step();
		Click(button);
		Host.Step();
		Equal(1, ups);
		// A click beside it, or on it while disabled, does nothing; a touch released on it does.
		Host.MoveMouse(new Vector3(On(button).x + 40, On(button).y, 0));
		Host.MouseButton(0, false);
		Host.Step();
		button.ButtonEnabled(false);
		Click(button);
		Equal(1, ups);
		button.ButtonEnabled(true);
		Host.SetPlatform(RuntimePlatform.Android, false);
		Touch(TouchPhase.Ended, On(button));
		Host.Step();
		Equal(2, ups);

		Host.SetScreen(512, 384);
		ResizingImage image = Add<ResizingImage>("Image", t);
		image.guiTexture.texture = new Texture2D(100, 50);
		image.TopEdge = image.RightEdge = true;
		ResizingText text = Add<GUIText>("Text", t).gameObject.AddComponent<ResizingText>();
		TextWithShadow shadowed = Text(t);
		shadowed.SetText("Go");
		True(shadowed.guiText.text == "Go" && shadowed.childText.text == "Go" && shadowed.childText.color.r == 0);

		// A sheet of 4 x 2 tiles of 2 x 2 pixels, read top row first.
		AnimatedGUI anim = Add<AnimatedGUI>("Anim", t);
		anim.SpriteSheet = new Texture2D(8, 4);
		for (int k = 0; k < 8; k++)
			anim.SpriteSheet.SetPixels(k % 4 * 2, 2 - k / 4 * 2, 2, 2, System.Array.ConvertAll(new int[4], i => new Color(k / 10f, 0, 0)));
		anim.Columns = 4;
		anim.Rows = 2;
		anim.NumOfFrames = 8;
		anim.FramesPerSecond = 10;
		anim.IsPlaying = anim.Repeating = true;
		AnimatedGUI still = Add<AnimatedGUI>("Still", t);
		still.SpriteSheet = anim.SpriteSheet;
		still.Columns = 4;
		still.Rows = 2;
		still.NumOfFrames = 8;
		Host.Step();
		Same(still.frames[0], still.guiTexture.texture);
		Equal(new Rect(-25, -13, 25, 13), image.guiTexture.pixelInset);
		Equal(28, text.guiText.fontSize);
		string seen = "";
		for (int i = 0; i < 60; i++, Host.Step())
			if (!seen.EndsWith(Tile(anim))) seen += Tile(anim);
		StartsWith("01234567", seen);
		Contains("0", seen.Substring(1));
	}
}
