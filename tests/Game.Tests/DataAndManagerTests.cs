/*
 * Checks that the shared DataManager and StringManager tables come out as later code reads them,
 * and that AccountManager refuses spending beyond the balance and keeps its figures across a pause
 * and restart. Each test starts from what PlayTest's constructor leaves: a fresh save folder
 * already run into PlayScene.
 */
using System.Linq;
using GameData;
using UnityEngine;
using Xunit;

public class DataAndManagerTests : PlayTest
{
	[Fact]
	public void TheLoadingStepsReadTheShippedTablesAsTheCodeNeedsThem()
	{
		DataManager data = Singleton<DataManager>.Instance;
		Unit.Data mage = data.GetUnitData("mage");
		Assert.Equal(Unit.Type.Player, mage._type);
		Assert.True(mage._defaultSkill.Value._weapon.HasValue);
		Assert.NotNull(mage._gameObject);
		Assert.Equal(Unit.Type.Auto, data.GetUnitData("gar")._type);

		HeroSkill.Data meteor = data.GetHeroSkill("meteor");
		Assert.True(meteor._active);
		Assert.True(meteor._skillData.Value._weapon.HasValue);
		Assert.True(meteor._coolTime > 0);

		Parts.Data weapon = data.GetPartsList(Parts.Type.Weapon).First();
		Assert.True(weapon._attribute.HasValue);
		Assert.NotEmpty(weapon._viewName);
		// Reversing the list before sorting means the assertion proves that Parts.Sort orders by
		// _typeIndex, rather than passing because the table was already in order.
		var parts = data.GetPartsList(Parts.Type.Weapon).AsEnumerable().Reverse().ToList();
		parts.Sort(new Parts.Sort());
		Assert.Equal(new[] { 1, 2, 3 }, parts.Select(p => p._typeIndex));

		// Every slot from 1 through Define.UNIT_SLOT_MAX must list detail ids 1 to 10 in order,
		// start at level 0 or 1, and name only Minion units.
		for (int slot = 1; slot <= Define.UNIT_SLOT_MAX; slot++)
		{
			UnitSlot.Data slotData = data.GetUnitSlotData(slot);
			Assert.Equal(Enumerable.Range(1, 10), slotData._detailList.Select(d => d._id));
			Assert.True(slotData._detailList[0]._level <= 1);
			Assert.All(slotData._detailList, d => Assert.Equal(Unit.Type.Minion, data.GetUnitData(d._unitName)._type));
		}
		Assert.All(data.GetEffectArry(), e => Assert.NotNull(data.GetEffectPrefab(e._name)));

		// a device with a decimal comma reads the data's dotted decimals alike
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		// Under de-DE a culture-following parse would treat the dot in 0.5 differently; restoring
		// the culture in finally keeps it from reaching later tests even if LoadEffectData throws.
		System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try { data.LoadEffectData(); }
		finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
		Assert.Equal(0.5f, data.GetEffectData("mage_hit").Value._time);

		StringManager strings = Singleton<StringManager>.Instance;
		Assert.NotEmpty(strings.GetString("fold"));
		Assert.Equal(mage._viewName, strings.GetString("mage"));
		Assert.Equal("", strings.GetString("no_such_key"));
	}

	[Fact]
	public void SpendingIsRefusedWhenShortAndNothingChanges()
	{
		Account.AddGold(10);
		Account.AddIap(2);
		// Each refused spend returns false, and the frame after them lets the gold label show that
		// the 10 gold is untouched.
		Assert.False(Account.UseGold(11));
		Assert.False(Account.UseIap(3));
		Assert.False(Account.UsePoint(1));
		Host.Frames(1);
		Assert.Equal("10", TextOf("TextGold"));
		Assert.Equal(2, (int)Account.GetCurrentIap());
		Assert.True(Account.UseGold(10));
		Assert.Equal("0", TextOf("TextGold"));
	}

	[Fact]
	public void ASaveThenALoadGivesBackWalletHeroMinionsCountersStageAndForest()
	{
		Account.AddGold(1000000000);
		Account.AddIap(7);
		Account.SetCurrentPoint(3);
		Host.Click("FoldButton");
		for (int i = 0; i < 5; i++) Host.Click("HeroEasyButton");
		Host.Click("UnitTabButton");
		Host.Click("UnitSummonButton");
		for (int i = 0; i < 300 && !TextOf("TextStage").StartsWith("1-2"); i++) Host.Tap();
		Assert.StartsWith("1-2", TextOf("TextStage"));

		// Joins every figure the save must keep into one string, so a single equality compares all
		// of them before and after the restart.
		string Figures() => string.Join(",", Account.GetCurrentGold(), Account.GetCurrentIap(), Account.GetCurrentPoint(),
			Singleton<HeroManager>.Instance.GetLevel(), Singleton<MinionManager>.Instance.GetLevel(1), Singleton<SystemManager>.Instance.GetTab(),
			Singleton<SystemManager>.Instance.GetEnemy(), Singleton<StageManager>.Instance.GetBossKillCount(), Singleton<AfforestManager>.Instance.GetPointForUI());
		// The restart builds a new Host on the same Data folder, so the second Figures call reads
		// what was loaded back.
		Host.Pause();
		string saved = Figures();
		Start();
		Assert.Equal(saved, Figures());
		Assert.Equal("1-2 1/5", TextOf("TextStage"));
	}
}
