/*
 * Menu screen that shows up to six level-pack boxes at fixed positions and rotations. Activate
 * rebuilds the buttons from the level handler's pack data and decides for each box whether it is
 * locked and whether it plays an opening animation. Update starts those animations once and polls
 * the server while a like check is pending. Tap handlers lead to level selection, the purchase
 * screen, the marketplace or a web page, depending on the box. Multisampling is switched on while
 * this screen is active and off whenever it is left.
 */
#region Using Statements
using System;
using System.Diagnostics;	// breakpoints
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Phone.Tasks;
using GameStateManagement;
#endregion

namespace MatchRemoveGame2NameSpace.Screens
{
	class LevelPackSelectionScreen : PhoneMenuScreen
	{
		#region Fields
		private ILevelHandler levelHandler;
		private Texture2D backgroundMenuTexture;
		private Texture2D wrappedBoxTexture;
		private Texture2D wrappedFBBoxTexture;
		/// <summary>
		/// False until Update has started the opening animations; reset whenever the buttons are
		/// rebuilt.
		/// </summary>
		private bool matchBoxesOpened;
		/// <summary>
		/// True while a like-status request is outstanding, so Update does not send a new one every
		/// frame.
		/// </summary>
		private bool requestActive;

		/// <summary>
		/// One position per box, indexed by the zero-based pack index, so no more than six packs
		/// can be placed.
		/// </summary>
		private Vector2[] buttonPosition = {
			new Vector2(80, 80),
			new Vector2(280, 100),
			new Vector2(70, 330),
			new Vector2(310, 350),
			new Vector2(90, 600),
			new Vector2(300, 610)
		};

		/// <summary>
		/// Rotation for the box at the same index, passed unchanged to LevelPackButton.
		/// </summary>
		private int[] buttonRotation = {
			10,
			320,
			340,
			45,
			340,
			11
		};

		private Texture2D[] buttonTextures = new Texture2D[0];
        
		/// <summary>
		/// Set in Activate for packs with no score on their first level; Update then shakes those
		/// boxes open instead of simply opening them.
		/// </summary>
		private bool[] buttonNeverPlayed = new bool[6] { false, false, false, false, false, false };
		#endregion
		#region Constructor
		public LevelPackSelectionScreen():base("")
		{
			matchBoxesOpened = false;
		}

		protected override void OnCancel()
		{
			// Multisampling is turned off before returning to the main menu, because it is only
			// meant to be on while this screen shows.
			ScreenManager.graphicsDeviceManager.PreferMultiSampling = false;
			ScreenManager.graphicsDeviceManager.ApplyChanges();
			LoadingScreen.Load(ScreenManager, false, null, 0, 0, new PhoneMainMenuScreen());

			base.OnCancel();
		}

		public override void Activate(bool instancePreserved)
		{
			base.Activate(instancePreserved);

			ScreenManager.graphicsDeviceManager.PreferMultiSampling = true;
			ScreenManager.graphicsDeviceManager.ApplyChanges();
			int audioID = audioPolicy.LoadSong("Matches_menu");
			audioPolicy.PlaySong(audioID, true, false);

			// Buttons are rebuilt from scratch on every activation, so the opening animation runs
			// again.
			MenuButtons.Clear();
			matchBoxesOpened = false;

			levelHandler = ScreenManager.Game.Services.GetService(typeof(ILevelHandler)) as ILevelHandler;

			var packs = levelHandler.packData();

			int packNum = 0;
			foreach (var pack in packs)
			{
				packNum++;
				// Pack names are looked up by one-based pack number.
				pack.name = levelHandler.packName(packNum);
			}

			var buttonCount = packs.Count;

			requestActive = false;
			if (levelHandler == null)
				throw new InvalidOperationException("Game.Services must contain an IScreenFactory in order to activate the ScreenManager.");

			if (!instancePreserved && content == null)
				content = new ContentManager(ScreenManager.Game.Services, "Content");

			// Load background texture
			backgroundMenuTexture = Global.LoadTextureStream(ScreenManager.Game.GraphicsDevice, "background_menu_lp.jpg");

			// Load wrapping matchbox texture.
			wrappedBoxTexture = content.Load<Texture2D>("graphics/matchbox_wrapping");
			wrappedFBBoxTexture = content.Load<Texture2D>("graphics/matchbox_wrapping_fb");

			// first_locked carries over from pack i to pack i+1. When pack i has at least 20 level
			// scores and the twentieth is above zero, the next box is unlocked in the full
			// version, and the flag is used up. For example, pack 1 with scores[19] = 3 unlocks
			// box 2.
			bool first_locked = false;
			for (int i = 0; i < buttonCount; i++)
			{
				bool locked = true;
				bool opening = false;

				// The first box is always unlocked. The sixth box is unlocked once the like status
				// is above 1.
				if (i == 0)
				{
					locked = false;
					opening = true;
				}
				else if (i == 5 && levelHandler.getScoreList().fb_like > 1)
				{	// facebook like has been confirmed, thus unlocked
					locked = false;
					opening = true;
				}
				else if (!ScreenManager.trialMode)
				{
					// In the full version, locked boxes other than the sixth still play the
					// opening animation.
					if (i != 5)
						opening = true; // everything except for facebook button has door opening by default

					// check if this box should be unlocked from earlier game version
					if (first_locked)
					{
						opening = true;
						locked = false;
						first_locked = false; // use only once
					}
				}

				// check if last box was locked in earlier game version
				List<int> scores = levelHandler.packScores(i + 1);
				if (scores.Count >= 20 && scores[19] > 0)
					first_locked = true;

				// check if it has never been played, thus box should be opened a little (to show there's something inside)
				if (scores.Count == 0 || scores[0] == 0)
					buttonNeverPlayed[i] = true;

				Texture2D levelTexture = content.Load<Texture2D>("graphics/" + packs[i].image);
				Texture2D wrapBoxTexture = i == 5 ? wrappedFBBoxTexture : wrappedBoxTexture;

				LevelPackButton myLevelPackButton;
				myLevelPackButton = new LevelPackButton(ScreenManager.Game, buttonPosition[i], buttonRotation[i], locked, opening,
					packs[i].name, i + 1, levelTexture, wrapBoxTexture);
				// Unlocked boxes open level selection. A locked sixth box opens the like page,
				// other locked boxes show the purchase screen in the full version, and in trial
				// mode they go to the marketplace.
				if (!locked)
				{
					myLevelPackButton.Tapped += levelPackButton_Tapped;
				}
				else if (i == 5)  // facebook button
				{
					myLevelPackButton.Tapped += new EventHandler<EventArgs>(levelPackButton_Facebook);
				}
				else if (!ScreenManager.trialMode)
				{
					myLevelPackButton.Tapped += levelPackButton_Locked;
				}
				else // trial mode AND locked level box
				{
					// Go to marketplace
					myLevelPackButton.Tapped += levelPackButton_Purchase;
				}
				MenuButtons.Add(myLevelPackButton);
			}
		}

		public override void Deactivate()
		{
			ScreenManager.graphicsDeviceManager.PreferMultiSampling = false;
			ScreenManager.graphicsDeviceManager.ApplyChanges();

			base.Deactivate();
		}
		#endregion
		#region LevelPackButton events
		private void levelPackButton_Tapped(object sender, EventArgs e)
		{
			ScreenManager.graphicsDeviceManager.PreferMultiSampling = false;
			ScreenManager.graphicsDeviceManager.ApplyChanges();

			LevelPackButton b = sender as LevelPackButton;
			// Buttons are added in pack order, so index + 1 is the pack number; tapping the third
			// box loads pack 3.
			int buttonNum = (MenuButtons.IndexOf(b)) + 1;

			LoadingScreen.Load(ScreenManager, false, PlayerIndex.One, buttonNum, 0, new LevelSelectionScreen(buttonNum));
		}

		private void levelPackButton_Facebook(object sender, EventArgs e)
		{
			ScreenManager.graphicsDeviceManager.PreferMultiSampling = false;
			ScreenManager.graphicsDeviceManager.ApplyChanges();

			string uri = "http://www.gamestudio.example/fb/index.php?id=" + levelHandler.getScoreList().playerid;

			WebBrowserTask wbt = new WebBrowserTask();
			// Status 1 marks a like check as pending, which Update then polls; errors from showing
			// the browser are ignored.
			levelHandler.setFBstatus(1);
			wbt.Uri = new Uri(uri);
			try
			{
				wbt.Show();
			}
			catch (Exception)
			{}
		}

		private void levelPackButton_Locked(object sender, EventArgs e)
		{
			ScreenManager.AddScreen(new PurchaseScreen(), ControllingPlayer);
		}

		// Marketplace
		private void levelPackButton_Purchase(object sender, EventArgs e)
		{
			ScreenManager.graphicsDeviceManager.PreferMultiSampling = false;
			ScreenManager.graphicsDeviceManager.ApplyChanges();

			Guide.ShowMarketplace(PlayerIndex.One);
		}
		#endregion
		#region Update and Draw
		private void PostOfflineScore_RequestSuccessful(object sender, ScoreEventArgs e)
		{
			// Only the exact reply "1 " (with a trailing space) confirms the like. In that case
			// the status becomes 2 and the sixth button is replaced by an unlocked one, added back
			// at the end of the list, which is index 5 when six buttons exist. Any other reply
			// sets the status back to 0.
			if (e.result.Equals("1 "))
			{
				levelHandler.setFBstatus(2);
				MenuButtons.RemoveAt(5);
				var packs = levelHandler.packData();
				LevelPackButton myLevelPackButton;
				Texture2D levelTexture = content.Load<Texture2D>("graphics/" + packs[5].image);
				myLevelPackButton = new LevelPackButton(ScreenManager.Game, buttonPosition[5], buttonRotation[5], false, true,
						packs[5].name, 6, levelTexture, wrappedFBBoxTexture);
				myLevelPackButton.Tapped += levelPackButton_Tapped;
				MenuButtons.Add(myLevelPackButton);
				// Lets Update run the opening animation again so the new box opens.
				matchBoxesOpened = false;
			}
			else
			{
				levelHandler.setFBstatus(0);
			}

			requestActive = false;
		}

		public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
		{
			// Sends one request at a time while the like status is pending (1).
			if (levelHandler.getScoreList().fb_like == 1 && !requestActive)
			{
				string post = String.Format("");
				string url = "http://www.gamestudio.example/fb/checklike.php?id=" + levelHandler.getScoreList().playerid;

				ScoreRequests scoreRequests = new ScoreRequests();
				scoreRequests.RequestSuccessful += new ScoreEventHandler(PostOfflineScore_RequestSuccessful);
				scoreRequests.ProcessRequest(url, post);

				requestActive = true;
			}

			if (!matchBoxesOpened)
			{	// start animation of match boxes
				// Runs once the screen is fully active. Each unlocked box starts 400 later than
				// the one before, so the first three unlocked boxes get delays 0, 400 and 800.
				if (ScreenState == ScreenState.Active)
				{
					int delayTimer = 0;
					int buttonindex = 0;
					foreach (LevelPackButton levelPackButton in MenuButtons)
					{
						if (!levelPackButton.Locked)
						{
							matchBoxesOpened = true;
							if (buttonNeverPlayed[buttonindex])
								levelPackButton.ShakeOpenBox(delayTimer);
							else
								levelPackButton.OpenBox(delayTimer);
							delayTimer += 400;	// just to create some space between them.
						}
						buttonindex++;
					}
				}
			}

			foreach (LevelPackButton levelPackButton in MenuButtons)
				levelPackButton.Update(gameTime);
			base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);
		}

		public override void Draw(GameTime gameTime)
		{
			// The background is tinted by TransitionAlpha so it fades along with the screen
			// transition; the buttons are drawn in the same sprite batch.
			Viewport viewport = ScreenManager.GraphicsDevice.Viewport;
			Rectangle fullscreen = new Rectangle(0, 0, viewport.Width, viewport.Height);

			SpriteBatch spriteBatch = ScreenManager.SpriteBatch;

			spriteBatch.Begin();
			// Background texture
			spriteBatch.Draw(backgroundMenuTexture, fullscreen, new Color(TransitionAlpha, TransitionAlpha, TransitionAlpha));

			// Draw LevelPack buttons
			foreach (LevelPackButton levelPackButton in MenuButtons)
				levelPackButton.Draw(this);
			spriteBatch.End();
		}
		#endregion
	}
}
