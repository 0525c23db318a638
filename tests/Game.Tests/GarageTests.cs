/*
 * Drives the garage menu through clicks and taps on a store prepared by StartWith, checking the
 * HUD texts, which buttons exist and the player's cars and credits. Each test starts from a fresh
 * store with the first car owned and seated, a chosen amount of credits and click blocking off,
 * then waits for the scene to settle. Prices and credits are shown with '.' between thousands, so
 * "5.000" means 5000.
 */
using System;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class GarageTests : IDisposable
	{
		/// <summary>A store where the first car is owned and seated, with these credits; the game starts at the scene.</summary>
		static void StartWith(int credits, string scene = "Menu_Garage")
		{
			Harness.FreshStore();
			// The seated car is reset before the first car is owned and seated, so no car left
			// seated by an earlier test carries over.
			gPlayer.Current.Car = CarName.Default;
			// Clicks stay blocked while this flag is on, and Harness.Click would then do nothing.
			gSys.Info.BlockClicks = false;
			gPlayer.setCarOwned(CarName.Civic86);
			gPlayer.SetCarSeat(CarName.Civic86);
			gPlayer.MoneyAdd(credits);
			PlayerLoop.Start(scene);
			Harness.Wait(1.5f);
		}

		/// <summary>
		/// A button counts as shown when Commands.FindButton finds it by name.
		/// </summary>
		static bool Shown(string name) { return Commands.FindButton(name) != null; }

		/// <summary>
		/// xUnit disposes each test's class instance after the test, so every test leaves the
		/// default car seated.
		/// </summary>
		public void Dispose() { gPlayer.Current.Car = CarName.Default; }

		[Fact]
		public void GarageButtonShowsSeatedCarAndEscapeReturns()
		{
			StartWith(50, "Menu_Main");
			Harness.Click("ButtonGarage");
			Harness.Wait(5f);
			Assert.Equal("Menu_Garage", Harness.Scene);
			Assert.Equal("KIWI '86", Harness.Text("NameText"));
			// The seated first car's figures as the garage shows them, speed marked as
			// approximate.
			Assert.Equal("~127", Harness.Text("SpeedText"));
			Assert.Equal("100", Harness.Text("LifeText"));
			Assert.Equal("80", Harness.Text("FuelText"));
			Assert.True(Shown("OwnedField"));
			Assert.Equal("50", Harness.Text("MoneyField"));
			// Escape leaves the garage the same way the menu button does, back to the main menu.
			Commands.Execute("key Escape");
			Harness.Wait(5f);
			Assert.Equal("Menu_Main", Harness.Scene);
		}

		[Fact]
		public void BuyingSecondCommonCarTakesItsPriceOwnsAndSeatsIt()
		{
			StartWith(6000);
			Harness.Click("ButtonFwd");
			Harness.Wait(1f);
			Assert.Equal("GMK2", Harness.Text("NameText"));
			// Credits of 6000 cover this price, leaving 6000 - 5000 = 1000, shown as "1.000".
			Assert.Equal("5.000", Harness.Text("PriceText"));
			Harness.Click("ButtonBuyCredits");
			Harness.Wait(1.5f);
			Assert.Equal("Price: 5.000 Credits", Harness.Text("Price"));
			Harness.Click("ButtonConfirm");
			Harness.Wait(1.5f);
			Assert.True(gPlayer.IsCarOwned(CarName.GMK2));
			Assert.Equal(CarName.GMK2, gPlayer.Current.Car);
			Assert.Equal(1000, gPlayer.Current.Credits);
			Assert.Equal("1.000", Harness.Text("MoneyField"));
			Assert.Contains("GMK2", Harness.Text("SeatField"));
			Assert.True(Shown("OwnedField") && Shown("ButtonSeatOn"));
			// Once the car is owned and seated, the buy button is gone and the owned and seat
			// markers show in its place.
			Assert.False(Shown("ButtonBuyCredits"));
		}

		[Fact]
		public void TooFewCreditsShowTheMissingAmountAndBuyNothing()
		{
			StartWith(3200);
			Harness.Click("ButtonFwd");
			Harness.Wait(1f);
			Harness.Click("ButtonBuyCredits");
			Harness.Wait(1.5f);
			// 5000 - 3200 = 1800 credits are missing, shown as "1.800".
			Assert.Equal("Missing: 1.800 Credits", Harness.Text("Price"));
			Harness.Click("ButtonClose");
			Harness.Wait(1f);
			// Closing the dialog removes its clone and nothing is bought, so the credits stay at
			// 3200.
			Assert.Null(GameObject.Find("Credits_PurchaseInvalid(Clone)"));
			Assert.False(gPlayer.IsCarOwned(CarName.GMK2));
			Assert.Equal(3200, gPlayer.Current.Credits);

			// a dialog without its blend-in takes clicks at once
			Resources.Load<UniversalDialog>("UI/Dialogs/Credits_PurchaseInvalid").Animate = false;
			Harness.Click("ButtonBuyCredits");
			// Animate was turned off on the loaded dialog prefab, so the clone made from it takes
			// clicks after 0.2 s where the animated one got 1.5 s.
			Harness.Wait(0.2f);
			Harness.Click("ButtonClose");
			Harness.Wait(0.2f);
			Assert.Null(GameObject.Find("Credits_PurchaseInvalid(Clone)"));
		}

		[Fact]
		public void BrowsingWrapsAndOnlyCarsAfterAnOwnedOneCanBeBought()
		{
			StartWith(99999);
			// back from the first car wraps to the last; its predecessor is not owned
			Harness.Click("ButtonRvs");
			// The last car follows a car that is not owned, so neither buy button appears.
			Harness.Wait(1f);
			Assert.Equal("A4AVANT", Harness.Text("NameText"));
			Assert.False(Shown("ButtonBuyCredits") || Shown("ButtonBuyIab"));
			// A tap at this point must not open the purchase dialog either.
			Commands.Execute("tap 486 86");
			Harness.Wait(1f);
			Assert.Null(GameObject.Find("Credits_Purchase(Clone)"));

			// another category starts at its first car, which can always be bought
			Harness.Click("CatMuscleOff");
			// Switching category jumps to its first car, which shows a buy button even with no car
			// of that category owned.
			Harness.Wait(1f);
			Assert.Equal("JAVELIN", Harness.Text("NameText"));
			Assert.True(Shown("CatMuscleOn") && Shown("CatCommonOff"));
			Assert.False(Shown("CatCommonOn"));
			Assert.True(Shown("ButtonBuyCredits"));
		}

		[Fact]
		public void SeatingAnOwnedCarShowsInMainMenu()
		{
			StartWith(0);
			// The second car is made owned after the garage opened; moving to it with the forward
			// button shows it as owned, with the seat button available.
			gPlayer.setCarOwned(CarName.GMK2);
			Harness.Click("ButtonFwd");
			Harness.Wait(1f);
			Harness.Click("ButtonSeatOff");
			Harness.Wait(0.5f);
			Assert.Equal(CarName.GMK2, gPlayer.Current.Car);
			Assert.Contains("GMK2", Harness.Text("SeatField"));
			Assert.True(Shown("ButtonSeatOn"));
			Harness.Click("ButtonMenu");
			Harness.Wait(5f);
			Assert.Equal("Menu_Main", Harness.Scene);
			// The main menu shows the newly seated car, so the choice carried over through the
			// scene change.
			Assert.Contains("GMK2", Harness.Text("SeatingField"));
		}

		[Fact]
		public void ViewSwitchHidesTheInterfaceAndBringsItBack()
		{
			StartWith(0);
			Harness.Click("ButtonViewOff");
			Harness.Wait(1f);
			Assert.True(Shown("ButtonViewOn"));
			// With the view switched on, only the button that brings the interface back stays.
			Assert.False(Shown("ButtonMenu") || Shown("CatCommonOn") || Shown("ButtonSeatOn"));
			Harness.Click("ButtonViewOn");
			Harness.Wait(1f);
			Assert.True(Shown("ButtonViewOff") && Shown("ButtonMenu") && Shown("CatCommonOn") && Shown("ButtonSeatOn"));
		}

		[Fact]
		public void InAppPurchaseOwnsTheCarOnlyWhenBillingCompletesIt()
		{
			StartWith(0);
			Harness.Click("ButtonFwd");
			Harness.Wait(1f);
			Harness.Click("ButtonBuyIab");
			Harness.Wait(1f);
			// Without a completed purchase from billing, the click leaves the car unowned and the
			// buy button in place.
			Assert.False(gPlayer.IsCarOwned(CarName.GMK2));
			Assert.True(Shown("ButtonBuyIab"));

			// Marks the product as bought in the billing object, so the next click completes the
			// purchase and makes the car owned.
			GoogleIAB.Instance().SetBoughtForTest("car_gmk2");
			Harness.Click("ButtonBuyIab");
			Harness.Wait(1f);
			Assert.True(gPlayer.IsCarOwned(CarName.GMK2));
			Assert.True(Shown("OwnedField") && Shown("ButtonSeatOff"));
			Assert.False(Shown("ButtonBuyIab"));
		}
	}
}
