using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BootTests
	{
		[Fact]
		public void FirstStartAsksConsentThenReachesMainMenu()
		{
			Harness.StartAt(null);
			Assert.Equal("Teaser", Harness.Scene);
			Harness.Wait(7f);
			Assert.Equal("Menu_Policy", Harness.Scene);
			Harness.Click("ButtonAccept");
			Harness.Wait(6f);
			Assert.Equal("Menu_Main", Harness.Scene);
			Assert.Equal("50", Harness.Text("MoneyField"));
			Assert.Contains("KIWI '86", Harness.Text("SeatingField"));
			Assert.True(gPlayer.IsCarOwned(CarName.Civic86));
			Assert.Equal(1, gPlayer.TotalCarsOwned);
			Assert.Equal(CarName.Civic86, gPlayer.Current.Car);
			Assert.Equal("WELCOME", Harness.Text("caption(Clone)"));

			// the panel closes only after its delay; the welcome panel leads to the modes panel
			Harness.Wait(3.5f);
			Harness.Click("base_large(Clone)");
			Assert.Equal("GAME MODES", Harness.Text("caption(Clone)"));
			Harness.Wait(3.5f);
			Harness.Click("base_large(Clone)");
			Harness.Wait(1f);
			Assert.False(gSys.Info.BlockClicks);
			Assert.Null(GameObject.Find("caption(Clone)"));

			// a second start with the same store skips the policy screen and keeps the seat
			gPlayer.setCarOwned(CarName.GMK2);
			gPlayer.SetCarSeat(CarName.GMK2);
			PlayerLoop.Start();
			Harness.Wait(10f);
			Assert.Equal("Menu_Main", Harness.Scene);
			Assert.Contains("GMK2", Harness.Text("SeatingField"));
			Assert.Equal("50", Harness.Text("MoneyField"));
		}
	}
}
