/*
 * Animates a Button's text color toward a target by running four child animations in parallel
 * under one parent animation named "TextColorTo", one for each RGBA channel. Each channel helper
 * takes the button's current channel value as its start and writes back a copy of TextColor with
 * only that channel changed, so all four update the same TextColor property together. The returned
 * task completes with true when the animation finishes, or with false if building or committing it
 * throws ArgumentException.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Maui.Views;
using System.Diagnostics;

namespace Microsoft.Maui.Controls;

internal static class ColorAnimationExtensions_Button
{
	public static Task<bool> TextColorTo(this Button element, Color color, uint rate = 16, uint length = 250, Easing? easing = null)
	{
		ArgumentNullException.ThrowIfNull(element);
		ArgumentNullException.ThrowIfNull(color);

		if (element is null)
		{
			throw new ArgumentException($"Element must implement ITextStyle", nameof(element));
		}
		// A null text color becomes transparent so the channel helpers have start values to read.
		element.TextColor ??= Colors.Transparent;

		var animationCompletionSource = new TaskCompletionSource<bool>();
		try
		{
			var animation = new Animation();
			// Each child spans the full 0–1 progress range, so every channel moves in step.
			animation.Add(0, 1, GetRedAnimation(element, color.Red));
			animation.Add(0, 1, GetGreenAnimation(element, color.Green));
			animation.Add(0, 1, GetBlueAnimation(element, color.Blue));
			animation.Add(0, 1, GetAlphaAnimation(element, color.Alpha));
			// With the defaults, frames come every 16 ms over 250 ms, which is about 15 frames.
			animation.Commit(element, "TextColorTo", rate, length, easing, (d, b) => animationCompletionSource.SetResult(true));
		}
		catch (ArgumentException e)
		{
			Trace.WriteLine($"{e.GetType().Name} thrown in {typeof(ColorAnimationExtensions_Button).FullName}: {e.Message}");
			animationCompletionSource.SetResult(false);
		}

		return animationCompletionSource.Task;
	}

	internal static Animation GetRedAnimation(Button element, float targetRed)
	{
		// The start value is read now, before Commit runs, so the animation begins from the color
		// the button has at the time of the call.
		return new(v => element.TextColor = element.TextColor.WithRed(v), element.TextColor.Red, targetRed);
	}

	internal static Animation GetGreenAnimation(Button element, float targetGreen)
	{
		return new(v => element.TextColor = element.TextColor.WithGreen(v), element.TextColor.Green, targetGreen);
	}

	internal static Animation GetBlueAnimation(Button element, float targetBlue)
	{
		return new(v => element.TextColor = element.TextColor.WithBlue(v), element.TextColor.Blue, targetBlue);
	}

	internal static Animation GetAlphaAnimation(Button element, float targetAlpha)
	{
		return new(v => element.TextColor = element.TextColor.WithAlpha((float)v), element.TextColor.Alpha, targetAlpha);
	}
}
