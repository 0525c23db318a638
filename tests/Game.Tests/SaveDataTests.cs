/*
 * Checks the stored values behind credits, car ownership and seat, statistics, skill levels and
 * mission slots by calling the store classes directly, with no scene loaded. xUnit builds a new
 * instance for each test, so the constructor's FreshStore gives every test an empty store.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class SaveDataTests
	{
		public SaveDataTests() { Harness.FreshStore(); }

		[Fact]
		public void CreditsAreCappedAndNeverNegative()
		{
			gPlayer.MoneyAdd(120);
			gPlayer.MoneySub(20);
			// 120 − 20 leaves 100; taking away 500 then clamps at 0 instead of going negative.
			Assert.Equal(100, gPlayer.Current.Credits);
			gPlayer.MoneySub(500);
			Assert.Equal(0, gPlayer.Current.Credits);
			gPlayer.MoneyAdd(99999990);
			gPlayer.MoneyAdd(20);
			// 99999990 + 20 would be 100000010, but the total is capped at 99999999.
			Assert.Equal(99999999, gPlayer.Current.Credits);
		}

		[Fact]
		public void OwnershipIsStoredPerCar()
		{
			gPlayer.LockAllCars();
			Assert.Equal(0, gPlayer.TotalCarsOwned);
			gPlayer.setCarOwned(CarName.Civic86);
			gPlayer.setCarOwned(CarName.Viper12);
			Assert.True(gPlayer.IsCarOwned(CarName.Viper12));
			Assert.False(gPlayer.IsCarOwned(CarName.GMK2));
			Assert.Equal(2, gPlayer.TotalCarsOwned);
		}

		[Fact]
		public void SeatKeepsUnownedCarOutAndLoadsStoredSeat()
		{
			gPlayer.LockAllCars();
			gPlayer.setCarOwned(CarName.Civic86);
			gPlayer.setCarOwned(CarName.Javelin);
			gPlayer.SetCarSeat(CarName.Javelin);
			// Viper12 is not owned, so the seat stays on Javelin.
			gPlayer.SetCarSeat(CarName.Viper12);
			Assert.Equal(CarName.Javelin, gPlayer.Current.Car);
			gPlayer.Current.Car = CarName.Civic86;
			// Default reloads the stored seat, which undoes the in-memory change to Civic86.
			gPlayer.SetCarSeat(CarName.Default);
			Assert.Equal(CarName.Javelin, gPlayer.Current.Car);
		}

		[Fact]
		public void StatisticsReadBack()
		{
			gPlayer.Statistics.TotalTries = 7;
			// This value is larger than int.MaxValue (2147483647), so the test checks that the
			// full long is kept.
			gPlayer.Statistics.TotalDistanceDriven = 12345678901L;
			gPlayer.Statistics.BestScore = -5;
			Assert.Equal(7, gPlayer.Statistics.TotalTries);
			Assert.Equal(12345678901L, gPlayer.Statistics.TotalDistanceDriven);
			// The best score was set to −5 and must read back as 0.
			Assert.Equal(0, gPlayer.Statistics.BestScore);
		}

		[Fact]
		public void SkillLevelsAreStoredAndReset()
		{
			gSkillReg.SetSkillLevel(SkillNames.PrAgent, 2);
			Assert.Equal(2, gSkillReg.GetSkillLevel(SkillNames.PrAgent));
			// Two PR agent levels give 8 daily missions.
			Assert.Equal(8, gMissionReg.TotalMissionCount);
			gSkillReg.ResetAllSkills();
			Assert.Equal(0, gSkillReg.GetSkillLevel(SkillNames.PrAgent));
		}

		[Fact]
		public void UnreadableSkillEntryReadsAsZero()
		{
			// Both the key and the value go through gEncrypt.ToDB, as stored entries do, but the
			// value is not a number, so the read falls back to 0.
			PlayerPrefs.SetString(gEncrypt.ToDB(gSkillReg.skillRegNames[(int)SkillNames.Bargainer]), gEncrypt.ToDB("garbage"));
			Assert.Equal(0, gSkillReg.GetSkillLevel(SkillNames.Bargainer));
		}

		[Fact]
		public void MissionSlotIsSavedReadAndMarkedDone()
		{
			gMissionReg.SaveMissionAtSlot(3, 17, CarCategory.Luxury, CarName.ArnageT, 2);
			Assert.Equal(17, gMissionReg.ReadSlotIndex(3));
			Assert.Equal(CarCategory.Luxury, gMissionReg.ReadSlotCategory(3));
			Assert.Equal(CarName.ArnageT, gMissionReg.ReadSlotBonusCar(3));
			Assert.Equal(2, gMissionReg.ReadSlotRarity(3));
			Assert.Equal(0, gMissionReg.ReadSlotDoneState(3));
			// Marking done with false gives state 1 and with true gives state 2, while the mission
			// index stays 17.
			gMissionReg.SaveMissionAtSlotAsDone(3, false);
			Assert.Equal(1, gMissionReg.ReadSlotDoneState(3));
			gMissionReg.SaveMissionAtSlotAsDone(3, true);
			Assert.Equal(2, gMissionReg.ReadSlotDoneState(3));
			Assert.Equal(17, gMissionReg.ReadSlotIndex(3));
		}
	}
}
