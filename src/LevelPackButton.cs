using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using GameStateManagement;

namespace MatchRemoveGame2NameSpace
{
	/// <summary>
	/// A level pack's matchbox on the level pack selection screen: turned by its rotation,
	/// its drawer slides open when the pack is playable, a locked box stays wrapped.
	/// </summary>
	class LevelPackButton : Button
	{
		private enum BoxState
		{
			Closed,
			Shaking,
			Opening,
			Open
		}

		// Storage containers
		public bool Locked;	//!< Is level pack locked?
		private bool opening;	//!< May the box open at all?
		private string name;	//!< Level pack name
		private int packNum;	//!< Level pack number, 6 is the Facebook pack
		private float rotation;	//!< Box rotation in radians
		private Vector2 center;	//!< Box centre on screen
		private Texture2D levelTexture;	//!< The pack's matchbox
		private Texture2D wrapBoxTexture;	//!< Wrapping over a locked box

		// Drawer animation
		private BoxState state = BoxState.Closed;
		private float delayTimer;	//!< Milliseconds left before the animation starts
		private float stateTime;	//!< Milliseconds spent in the current state
		private float drawerTarget;	//!< How far the drawer opens, part of the box height
		private float drawerOffset;	//!< How far the drawer is out, part of the box height
		private float shakeAngle;	//!< Extra rotation while shaking

		private const float ShakeDuration = 700;
		private const float OpenDuration = 600;
		private const float FullOpen = 0.35f;
		private const float LittleOpen = 0.15f;

		/// <summary>
		/// Constructs a new matchbox button for the level pack selection screen.
		/// </summary>
		/// <param name="position">Top left corner of the unturned box</param>
		/// <param name="rotation">Rotation in degrees around the box centre</param>
		public LevelPackButton(Game game, Vector2 position, int rotation, bool locked, bool opening,
			string name, int packNum, Texture2D levelTexture, Texture2D wrapBoxTexture)
		{
			Position = position;
			Locked = locked;
			this.opening = opening;
			this.name = name;
			this.packNum = packNum;
			this.rotation = MathHelper.ToRadians(rotation);
			this.levelTexture = levelTexture;
			this.wrapBoxTexture = wrapBoxTexture;
			Size = new Vector2(levelTexture.Width, levelTexture.Height);
			center = Position + Size / 2;

			// Tap area: the upright rectangle around the turned box
			SetTapArea();
			// The tap area is the upright rectangle that holds the turned box. For example, a 100
			// by 50 box turned 90 degrees gives 50 by 100, and turned 45 degrees gives about 106
			// by 106.
			float cos = Math.Abs((float)Math.Cos(this.rotation));
			float sin = Math.Abs((float)Math.Sin(this.rotation));
			Vector2 extent = new Vector2(Size.X * cos + Size.Y * sin, Size.X * sin + Size.Y * cos);
			TapArea = new Rectangle((int)(center.X - extent.X / 2), (int)(center.Y - extent.Y / 2), (int)extent.X, (int)extent.Y);
		}

		#region Animation
		/// <summary>
		/// Slide the drawer open after delay milliseconds.
		/// </summary>
		public void OpenBox(int delay)
		{
			Start(delay, BoxState.Opening, FullOpen);
		}

		/// <summary>
		/// Shake the box after delay milliseconds, then open it a little to show there is something inside.
		/// </summary>
		public void ShakeOpenBox(int delay)
		{
			Start(delay, BoxState.Shaking, LittleOpen);
		}

		private void Start(int delay, BoxState first, float target)
		{
			// Only a closed box can start an animation, so repeated OpenBox or ShakeOpenBox calls
			// do nothing once it has begun.
			if (!opening || Locked || state != BoxState.Closed)
				return;	// a shut or wrapped box stays shut, an opened one is not opened again
			delayTimer = delay;
			stateTime = 0;
			drawerTarget = target;
			state = first;
		}

		public void Update(GameTime gameTime)
		{
			if (state == BoxState.Closed || state == BoxState.Open)
				return;

			float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
			if (delayTimer > 0)
			{
				// The frame that brings the delay to or below zero is spent on the delay alone.
				// The animation clock starts on the next frame.
				delayTimer -= elapsed;
				return;
			}
			stateTime += elapsed;

			if (state == BoxState.Shaking)
			{	// wobble around the centre, dying away
				float fade = 1f - Math.Min(1f, stateTime / ShakeDuration);
				// The wobble peaks at 6 degrees and fades linearly to nothing over ShakeDuration.
				// At 350 ms it is at most 3 degrees. sin(t * 0.05) repeats about every 126 ms.
				shakeAngle = MathHelper.ToRadians(6f) * fade * (float)Math.Sin(stateTime * 0.05f);
				if (stateTime >= ShakeDuration)
				{
					shakeAngle = 0;
					// The clock is reset so that Opening starts from t = 0 and its slide is not
					// shortened by the shake time.
					stateTime = 0;
					state = BoxState.Opening;
				}
			}
			else
			{	// slide out, slowing down at the end
				float t = Math.Min(1f, stateTime / OpenDuration);
				// This is a quadratic ease-out. At half time (t = 0.5) the drawer is 0.75 of its
				// target, so a full open is about 0.26 of the box height.
				drawerOffset = drawerTarget * (1f - (1f - t) * (1f - t));
				if (t >= 1f)
					state = BoxState.Open;
			}
		}
		#endregion

		#region Draw
		/// <summary>
		/// Draw the matchbox: drawer, box, pack name, and the wrapping of a locked box.
		/// </summary>
		public override void Draw(GameScreen screen)
		{
			SpriteBatch spriteBatch = screen.ScreenManager.SpriteBatch;
			SpriteFont font = screen.ScreenManager.titleFont;
			Texture2D blank = screen.ScreenManager.BlankTexture;
			float angle = rotation + shakeAngle;

			// The drawer comes out of the box's bottom end, under the box
			if (drawerOffset > 0)
			{
				// The offset lies along the box's own axis and is turned with the box in DrawRect.
				// It is drawn before the box so the box covers the part still inside.
				Vector2 drawer = new Vector2(0, drawerOffset * Size.Y);
				DrawRect(spriteBatch, blank, drawer, new Vector2(Size.X - 8, Size.Y - 4), angle, new Color(196, 164, 118));
				DrawRect(spriteBatch, blank, drawer, new Vector2(Size.X - 20, Size.Y - 16), angle, new Color(150, 118, 80));
				for (int i = -2; i <= 2; i++)
				{	// matches lying in it, heads towards the open end
					// Five matches sit about (width - 30) / 5 apart, centred on the drawer.
					Vector2 match = drawer + new Vector2(i * (Size.X - 30) / 5f, 0);
					DrawRect(spriteBatch, blank, match, new Vector2(4, Size.Y - 30), angle, new Color(236, 208, 150));
					DrawRect(spriteBatch, blank, match + new Vector2(0, Size.Y / 2 - 18), new Vector2(7, 10), angle, new Color(170, 40, 30));
				}
			}

			// The origin is half the size, so the box turns about its centre, which is fixed at
			// construction.
			spriteBatch.Draw(levelTexture, center, null, Color.White * Alpha, angle, Size / 2, 1f, SpriteEffects.None, 0);

			if (!Locked)
			{
				DrawText(spriteBatch, font, name, Vector2.Zero, angle, new Color(48, 48, 48));
				return;
			}

			Vector2 wrapSize = new Vector2(wrapBoxTexture.Width, wrapBoxTexture.Height);
			// The wrapping is scaled by Size / wrapSize, so it covers the box exactly whatever its
			// own size.
			spriteBatch.Draw(wrapBoxTexture, center, null, Color.White * Alpha, angle, wrapSize / 2, Size / wrapSize, SpriteEffects.None, 0);
			DrawText(spriteBatch, font, name, new Vector2(0, -Size.Y / 4), angle, new Color(48, 48, 48));
			// Pack 6 shows a different message under its name when locked.
			DrawText(spriteBatch, font, packNum == 6 ? Localization.String_Text_LikeFacebook : Localization.String_Text_Locked,
				new Vector2(0, Size.Y / 6), angle, new Color(140, 30, 25));
		}

		/// <summary>
		/// Draw a rectangle of the blank texture, centred at offset from the box centre, turned with the box.
		/// </summary>
		private void DrawRect(SpriteBatch spriteBatch, Texture2D blank, Vector2 offset, Vector2 size, float angle, Color color)
		{
			Vector2 blankSize = new Vector2(blank.Width, blank.Height);
			spriteBatch.Draw(blank, center + Rotate(offset, angle), null, color * Alpha, angle, blankSize / 2, size / blankSize, SpriteEffects.None, 0);
		}

		/// <summary>
		/// Draw text centred at offset from the box centre, turned with the box, shrunk to the box width.
		/// </summary>
		private void DrawText(SpriteBatch spriteBatch, SpriteFont font, string text, Vector2 offset, float angle, Color color)
		{
			Vector2 textSize = font.MeasureString(text);
			// Text only ever shrinks, keeping 8 px each side. For example, a 230 px name on a 200
			// px box scales to 184 / 230 = 0.8.
			float scale = Math.Min(1f, (Size.X - 16) / textSize.X);
			Vector2 pos = center + Rotate(offset, angle);
			// The shadow uses Alpha squared, so it fades faster than the text. At Alpha 0.5 the
			// shadow is at 0.25.
			spriteBatch.DrawString(font, text, pos + new Vector2(-1, 1), new Color(220, 220, 220) * (float)Math.Pow(Alpha, 2),
				angle, textSize / 2, scale, SpriteEffects.None, 0);
			spriteBatch.DrawString(font, text, pos, color * Alpha, angle, textSize / 2, scale, SpriteEffects.None, 0);
		}

		private static Vector2 Rotate(Vector2 v, float angle)
		{
			return Vector2.Transform(v, Matrix.CreateRotationZ(angle));
		}
		#endregion
	}
}
