/*
 * Starts the game to the base through GameRunner and checks the count labels for a new save, then
 * checks that a Player saved in one run is loaded again from the same folder in the next.
 */
using System.IO;
using NUnit.Framework;

namespace VeldaVel.Tests
{
    public class TestGameStart
    {
        [Test]
        public void StartReachesTheBaseWithItsCounts()
        {
            // A new folder has no save, so each label starts at 0, out of 3 chefs, 8 recipes and
            // 15 ingredients.
            GameRunner.StartToBase(GameRunner.NewSaveFolder());

            Assert.That(GameRunner.Text("BaseScene/chefCountLabel"), Is.EqualTo("0 / 3"));
            Assert.That(GameRunner.Text("BaseScene/recipeCountLabel"), Is.EqualTo("0 / 8"));
            Assert.That(GameRunner.Text("BaseScene/ingredientCountLabel"), Is.EqualTo("0 / 15"));
        }

        [Test]
        public void ProgressSavedInOneRunIsLoadedInTheNext()
        {
            string saves = GameRunner.NewSaveFolder();
            GameRunner.StartToBase(saves);
            Player player = Game.GetComponent<Player>();
            player.unlockedChefs.Add("sylvie");
            Player.Save(player);
            // Player.Save writes player.mck into the folder the game was started with.
            Assert.That(File.Exists(Path.Combine(saves, "player.mck")), Is.True);

            // Restarting with the same folder loads that file, so the chef count reads 1 / 3.
            GameRunner.StartToBase(saves);

            Assert.That(Game.GetComponent<Player>().unlockedChefs, Does.Contain("sylvie"));
            Assert.That(GameRunner.Text("BaseScene/chefCountLabel"), Is.EqualTo("1 / 3"));
        }
    }
}
