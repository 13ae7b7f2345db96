/*
 * Shows the top scores of one level at a time, with a Normal table above a Plus table, under a row
 * of level buttons and level images. Left and right input on a level button slides the images and
 * score labels by one image spacing. When the slide ends, the tables are refilled for the newly
 * selected level and the labels snap back to their centred columns. LoadContent registers every
 * control with the catalogue and fills the tables for the first time.
 */
using System;
using System.Collections.Generic;
using Indiefreaks.Xna.Rendering.Gui;
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace PastRoller.UI
{
	public class HighScoresMenu : HorizontalMenuScreen, IContentHost
	{
		/// <summary>
		/// The 1-based level the tables show, kept between 1 and GameConfig.MAX_LEVEL by
		/// OnLevelImageInput.
		/// </summary>
		private int selectedLevel = 1;
		private readonly MenuButton[] _levelButtons;
		private readonly Image[] _levelImages;

		private readonly Label _rankColumnLabel;
		private readonly Label _nameColumnLabel;
		private readonly Label _scoreColumnLabel;

		private readonly Label _rankPlusColumnLabel;
		private readonly Label _namePlusColumnLabel;
		private readonly Label _scorePlusColumnLabel;

		private readonly List<Label> _rankLabels;
		private readonly List<Label> _nameLabels;
		private readonly List<Label> _scoreLabels;

		/// <summary>
		/// Non-null while a slide is running; further level input is ignored until its completion
		/// callback clears it.
		/// </summary>
		private Interpolator _levelInterpolator;

		public HighScoresMenu()
		{
			this.Alpha = 0;

			_levelButtons = new MenuButton[GameConfig.MAX_LEVEL];
			for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
			{
				_levelButtons[i] = new MenuButton("LEVEL " + (i + 1), true)
				{
					X = HUDConfig.hightscoreLevelX + HUDConfig.hightscoreLevelSpacing * i,
					Y = HUDConfig.hightscoreLevelY
				};
				// These handlers send each button's right and left input to OnLevelImageInput.
				_levelButtons[i].InputRight += OnLevelImageInputRight;
				_levelButtons[i].InputLeft += OnLevelImageInputLeft;
				this.Add(_levelButtons[i]);
			}

			// Levels above the highest unlocked Normal level show the locked image; for
			// example, with a max of 2, levels 3 and 4 are locked.
			var maxAvailableLevel = ((GameApplication)Application.GameState.Application).SaveGame.GetMaxLevel(Difficulty.Normal);
			_levelImages = new Image[GameConfig.MAX_LEVEL];
			for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
			{
				if (i < maxAvailableLevel)
					_levelImages[i] = new Image("Textures/UI/LannoRix_SelectLevel" + (i + 1))
						{
							X = HUDConfig.hightscoreLevelImageX + HUDConfig.hightscoreLevelImageSpacing * i,
							Y = HUDConfig.hightscoreLevelImageY
						};
				else
					_levelImages[i] = new Image("Textures/UI/LannoRix_Level_Locked")
						{
							X = HUDConfig.hightscoreLevelImageX + HUDConfig.hightscoreLevelImageSpacing * i,
							Y = HUDConfig.hightscoreLevelImageY
						};
				this.Add(_levelImages[i]);
			}
			// Header positions are set in RefreshScores, not here.
			_rankColumnLabel = new Label(GameConfig.DefaultFont, "RANK");
			this.Add(_rankColumnLabel);
			_nameColumnLabel = new Label(GameConfig.DefaultFont, "PLAYER NAME");
			this.Add(_nameColumnLabel);
			_scoreColumnLabel = new Label(GameConfig.DefaultFont, "SCORE");
			this.Add(_scoreColumnLabel);
			_rankPlusColumnLabel = new Label(GameConfig.DefaultFont, "RANK+");
			this.Add(_rankPlusColumnLabel);
			_namePlusColumnLabel = new Label(GameConfig.DefaultFont, "PLAYER NAME");
			this.Add(_namePlusColumnLabel);
			_scorePlusColumnLabel = new Label(GameConfig.DefaultFont, "SCORE+");
			this.Add(_scorePlusColumnLabel);
			_rankLabels = new List<Label>();
			_nameLabels = new List<Label>();
			_scoreLabels = new List<Label>();
			// Rank text runs from 1 to 5 and then restarts: after the fifth row, index reaches 6
			// and is reset to 1. Rows 0–4 and rows 5–9 are therefore both ranked 1 to 5, one set
			// for each table.
			int index = 1;
			for (int i = 0; i < 10; i++)
			{
				var rankLabel = new Label(GameConfig.DefaultFont, index++.ToString());
				var nameLabel = new Label(GameConfig.DefaultFont, "NONE");
				var scoreLabel = new Label(GameConfig.DefaultFont, "0");
				_rankLabels.Add(rankLabel);
				_nameLabels.Add(nameLabel);
				_scoreLabels.Add(scoreLabel);
				this.Add(rankLabel);
				this.Add(nameLabel);
				this.Add(scoreLabel);

				if (index > 5)
					index = 1;
			}
		}

		/// <summary>
		/// The finalizer detaches this menu's handlers from its level buttons.
		/// </summary>
		~HighScoresMenu()
		{
			this.ResetEvents();
		}

		private void ResetEvents()
		{
			for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
			{
				_levelButtons[i].InputRight -= OnLevelImageInputRight;
				_levelButtons[i].InputLeft -= OnLevelImageInputLeft;
			}
		}

		void OnLevelImageInputRight(object sender, EventArgs e)
		{
			OnLevelImageInput(true);
		}

		void OnLevelImageInputLeft(object sender, EventArgs e)
		{
			OnLevelImageInput(false);
		}

		private void OnLevelImageInput(bool next)
		{
			// Ignores moves past the first or the last level.
			if ((next && selectedLevel < GameConfig.MAX_LEVEL)
				|| (!next && selectedLevel > 1))
			{
				if(_levelInterpolator == null)
				{
					// selectedLevel changes right away, but the tables are only refilled when the
					// slide completes.
					selectedLevel += next ? 1 : -1;
					// Starting positions are captured once, so each step sets an absolute offset
					// from them rather than adding to the previous step.
					int[] currentLevelPositions = new int[GameConfig.MAX_LEVEL];
					for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
						currentLevelPositions[i] = _levelImages[i].X;

					var currentRankColumnLabelX = _rankColumnLabel.X;
					var currentNameColumnLabelX = _nameColumnLabel.X;
					var currentScoreColumnLabelX = _scoreColumnLabel.X;

					var currentRankLabelsPositions = new int[_rankLabels.Count];
					var currentNameLabelsPositions = new int[_nameLabels.Count];
					var currentScoreLabelsPositions = new int[_scoreLabels.Count];
					for (int i = 0; i < _rankLabels.Count; i++)
						currentRankLabelsPositions[i] = _rankLabels[i].X;

					for (int i = 0; i < _nameLabels.Count; i++)
						currentNameLabelsPositions[i] = _nameLabels[i].X;

					for (int i = 0; i < _scoreLabels.Count; i++)
						currentScoreLabelsPositions[i] = _scoreLabels[i].X;

					// Interpolates an offset from 0 to one image spacing over 0.15. Moving to the
					// next level negates the offset, so the content slides left by one spacing;
					// moving to the previous level slides it right.
					_levelInterpolator = Interpolator.Create(0f, HUDConfig.hightscoreLevelImageSpacing, 0.15f,
						(step) =>
						{
							var value = (int)(next ? -step.Value : step.Value);
							for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
								_levelImages[i].X = currentLevelPositions[i] + value;

							_rankColumnLabel.X = currentRankColumnLabelX + value;
							_nameColumnLabel.X = currentNameColumnLabelX + value;
							_scoreColumnLabel.X = currentScoreColumnLabelX + value;

							// The Plus headers reuse the Normal headers' starting X, which
							// RefreshScores also gives them.
							_rankPlusColumnLabel.X = currentRankColumnLabelX + value;
							_namePlusColumnLabel.X = currentNameColumnLabelX + value;
							_scorePlusColumnLabel.X = currentScoreColumnLabelX + value;

							for (int i = 0; i < _rankLabels.Count; i++)
								_rankLabels[i].X = currentRankLabelsPositions[i] + value;

							for (int i = 0; i < _nameLabels.Count; i++)
								_nameLabels[i].X = currentNameLabelsPositions[i] + value;

							for (int i = 0; i < _scoreLabels.Count; i++)
								_scoreLabels[i].X = currentScoreLabelsPositions[i] + value;
						},
						delegate(Interpolator completed)
						{
							_levelInterpolator = null;
							// RefreshScores puts the labels back at their centred columns. The
							// level images keep their new offset, so each image ends up where its
							// neighbour was.
							this.RefreshScores();
						});
				}
			}
		}

		public void RefreshScores()
		{
			// Rows 0–4 of both lists are read for the selected level, so each list must hold at
			// least five items.
			var normalHighScores = ((GameApplication)Application.Instance).SaveGame.GetHighScoreItems(Difficulty.Normal, this.selectedLevel);
			var plusHighScores = ((GameApplication)Application.Instance).SaveGame.GetHighScoreItems(Difficulty.Plus, this.selectedLevel);
			// Columns are placed relative to the horizontal centre of the back buffer.
			int screenCenterX = Application.Graphics.PreferredBackBufferWidth / 2;

			_rankColumnLabel.X = screenCenterX + HUDConfig.rankColumnLabelX;
			_rankColumnLabel.Y = HUDConfig.hightscoreLeaderboardY;
			// The name header is centred on its column by subtracting half of its width.
			_nameColumnLabel.X = screenCenterX + HUDConfig.nameColumnLabelX - _nameColumnLabel.Width / 2;
			_nameColumnLabel.Y = HUDConfig.hightscoreLeaderboardY;
			_scoreColumnLabel.X = screenCenterX + HUDConfig.scoreColumnLabelX;
			_scoreColumnLabel.Y = HUDConfig.hightscoreLeaderboardY;

			_rankPlusColumnLabel.X = screenCenterX + HUDConfig.rankColumnLabelX;
			// The Plus headers sit at a fixed Y of 460 rather than at an offset from
			// hightscoreLeaderboardY.
			_rankPlusColumnLabel.Y = 460;
			_namePlusColumnLabel.X = screenCenterX + HUDConfig.nameColumnLabelX - _nameColumnLabel.Width / 2;
			_namePlusColumnLabel.Y = 460;
			_scorePlusColumnLabel.X = screenCenterX + HUDConfig.scoreColumnLabelX;
			_scorePlusColumnLabel.Y = 460;

			// Loops over the ten rows: rows 5 and up read from the Plus list.
			for (int i = 0; i < _nameLabels.Count; i++)
			{
				HighScoreItem item = i < 5 ? normalHighScores[i] : plusHighScores[i - 5];

				_nameLabels[i].Text = item.Name;
				_scoreLabels[i].Text = item.Score.ToString();
			}

			for (int i = 0; i < _rankLabels.Count; i++)
			{
				Label label = _rankLabels[i];
				label.X = screenCenterX + HUDConfig.rankColumnLabelX;
				// Rows are 25 apart below the header, and Plus rows get 75 more: row 5 sits at
				// hightscoreLeaderboardY + 125 + Height + 75.
				label.Y = HUDConfig.hightscoreLeaderboardY + i * 25 + label.Height + (i >= 5 ? 75 : 0);
			}

			for (int i = 0; i < _nameLabels.Count; i++)
			{
				Label label = _nameLabels[i];
				// Each name is centred on its column using its measured text width, so this loop
				// must run after the text is set above.
				label.X = screenCenterX + HUDConfig.nameColumnLabelX - (int)label.Font.MeasureString(label.Text).X / 2;
				label.Y = HUDConfig.hightscoreLeaderboardY + i * 25 + label.Height + (i >= 5 ? 75 : 0);
			}

			for (int i = 0; i < _scoreLabels.Count; i++)
			{
				Label label = _scoreLabels[i];
				label.X = screenCenterX + HUDConfig.scoreColumnLabelX;
				label.Y = HUDConfig.hightscoreLeaderboardY + i * 25 + label.Height + (i >= 5 ? 75 : 0); 
			}
		}

		public void LoadContent(IContentCatalogue catalogue, ContentManager manager)
		{
			for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
				catalogue.Add(_levelButtons[i]);

			for (int i = 0; i < GameConfig.MAX_LEVEL; i++)
				catalogue.Add(_levelImages[i]);

			catalogue.Add(_rankColumnLabel);
			catalogue.Add(_nameColumnLabel);
			catalogue.Add(_scoreColumnLabel);

			catalogue.Add(_rankPlusColumnLabel);
			catalogue.Add(_namePlusColumnLabel);
			catalogue.Add(_scorePlusColumnLabel);

			for (int i = 0; i < _rankLabels.Count; i++)
				catalogue.Add(_rankLabels[i]);

			for (int i = 0; i < _nameLabels.Count; i++)
				catalogue.Add(_nameLabels[i]);

			for (int i = 0; i < _scoreLabels.Count; i++)
				catalogue.Add(_scoreLabels[i]);

			// The tables are filled only after every control has been registered with the
			// catalogue.
			this.RefreshScores();
		}

		public void UnloadContent(IContentCatalogue catalogue)
		{
		}
	}
}
