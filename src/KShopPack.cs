/*
 * Grants the contents of purchasable bundles. Coin, Stone and Life packs add their pack count to
 * the matching total. Month packs set a stock of 30 claims, which monthRewarded spends one per
 * day. Gift packs add fixed coin and life amounts and buy other products by ID through the KShop
 * singleton. Some pack IDs also unlock or upgrade characters and pets, a few only when an online
 * config value is not "0". Both Buy overloads run the same grants, ignore their count, then Save.
 */
using UnityEngine;
using System;

public class KShopPack : KShopProduct {
	/// <summary>
	/// Stored inverted: the key holds 0 for true and 1 for false, so any stored value other than 1
	/// reads as true.
	/// </summary>
	public static bool gemFirst {
		get {
			return KGameState.GetInt ("gemFirst") != 1;
		}
		set {
			KGameState.SetInt ("gemFirst", value ? 0 : 1);
		}
	}

	public enum PackType : int {
		Coin,
		Stone,
		Life,
		CoinMonth,
		StoneMonth,
		Gift1,
		Gift2,
		Gift3,
		Gift4,
		GiftPet,
		GiftCunZhang
	}

	public PackType packType;

	/// <summary>
	/// One date key per pack id, so each month pack tracks its own last claim day.
	/// </summary>
	string monthKey {
		get {
			return "month_" + id;
		}
	}

	/// <summary>
	/// The getter is true while the last claim date is today. Setting true tries to spend one claim
	/// through UseItem and, on success, credits currPackCount coins or Stone. The date is stored
	/// even when no claim was left, so the flag then reads true for the rest of the day. Setting
	/// false does nothing.
	/// </summary>
	public bool monthRewarded {
		get {
			DateTime today = DateTime.Now.Date;
			DateTime last = KGameState.GetDateTime (monthKey);
			
			// Both values are midnight dates: a claim stored yesterday gives 1 day and reads
			// false, one stored today gives 0 and reads true.
			return (today - last).Days < 1;
		}
		set {
			if (value) {
				if (UseItem()) {
					if (packType == PackType.CoinMonth) {
						KGameState.Coin += currPackCount;
					} else if (packType == PackType.StoneMonth) {
						KGameState.Stone += currPackCount;
					}
				}

				KGameState.SetDateTime (monthKey, DateTime.Now.Date);
			}
		}
	}

	/// <summary>
	/// Does not call the base Buy, so the stored count changes only where a branch below sets
	/// currentCount. ID-specific grants run first, then the packType grant, and it always returns
	/// true.
	/// </summary>
	public override bool Buy () {
		// Pack 517 unlocks player 10 if it is still locked and adds 88888 coins, 20 lives and 20
		// units of product 302.
		if (id == 517) {
			KShopPlayer player = KShop.Instance.GetPlayer(10);
			if(player != null && player.itemLocked){
				player.Buy(1);
			}
			KGameState.Coin += 88888;
			KLife.Life += 20;

			KShopProduct p = KShop.Instance.GetProductByID(302);
			if(p){
				p.Buy(20);
			}
		}

		// Pack 516 buys every locked pet and raises each unlocked pet one level while it is below
		// its cap.
		if (id == 516) {
			KShopPet[] pets = KShop.Instance.GetPets();
			for (int i = 0; i < pets.Length; i++) {
				if (pets [i].itemLocked) {
					pets [i].Buy();
				} else if (pets [i].canUpgrade) {
					pets [i].Upgrade();
				}
			}
			KNGUIConfigs.hasBuyAllPets = true;
		}

		// Pack 502 unlocks only players 2, 4, 6, 8, 12 and 13; packs 503 and 521 unlock every
		// player except 9. Each group is skipped when its online rate is "0".
		if (id == 502) {
			if(KConfig.Instance.GetOnlineConfig("childPackageRate") != "0"){
				foreach(KShopPlayer p in KShop.Instance.GetPlayers()) {
					int pid = p.id;
					if(pid == 2 || pid == 4 || pid == 6 || pid == 8 || pid == 12 || pid == 13 ){
						p.Buy();
					}
				}
			}
		} else if (id == 503) {
			if(KConfig.Instance.GetOnlineConfig("playerPackageRate") != "0"){
				foreach(KShopPlayer p in KShop.Instance.GetPlayers()) {
					if(p.id != 9 ){
						p.Buy();
					}
				}
			}
		} else if (id == 521) {
			if(KConfig.Instance.GetOnlineConfig("playerPackageRate") != "0"){
				foreach(KShopPlayer p in KShop.Instance.GetPlayers()) {
					if(p.id != 9 ){
						p.Buy();
					}
				}
			}
		}


		// Month packs replace any remaining claims with 30 rather than adding to them, and gift
		// packs reset the count to 1.
		if (packType == PackType.Coin) {
			KGameState.Coin += currPackCount;
		} else if (packType == PackType.Stone) {
			KGameState.Stone += currPackCount;
		} else if (packType == PackType.Life) {
			KLife.Life += currPackCount;
		} else if (packType == PackType.CoinMonth) {
			currentCount = 30;
		} else if (packType == PackType.StoneMonth) {
			currentCount = 30;
		} else if (packType == PackType.Gift1) {
			KGameState.Coin += 1888;
			KLife.Life += 5;
			currentCount = 1;

			KShopProduct p = KShop.Instance.GetProductByID(300);
			if(p){
				p.Buy(3);
			}
			p = KShop.Instance.GetProductByID(301);
			if(p){
				p.Buy(3);
			}
			
		} else if (packType == PackType.Gift2) {
			KGameState.Coin += 18888;
			KLife.Life += 20;
			currentCount = 1;

			KShopProduct p = KShop.Instance.GetProductByID(3);
			if(p){
				p.Buy();
			}
		} else if (packType == PackType.Gift3) {
			KGameState.Coin += 480000;
			KLife.Life += 5;
			currentCount = 1;
			
			KShopProduct p = KShop.Instance.GetProductByID(300);
			if(p){
				p.Buy(20);
			}
			p = KShop.Instance.GetProductByID(301);
			if(p){
				p.Buy(20);
			}
			p = KShop.Instance.GetProductByID(302);
			if(p){
				p.Buy(20);
			}
			
			p = KShop.Instance.GetProductByID(1);
			if(p){
				p.Buy();
			}
			p = KShop.Instance.GetProductByID(2);
			if(p){
				p.Buy();
			}
			p = KShop.Instance.GetProductByID(3);
			if(p){
				p.Buy();
			}
			p = KShop.Instance.GetProductByID(207);
			if(p){
				p.Buy();
			}
			
		} else if (packType == PackType.Gift4) {
			KGameState.Coin += 5888;
			currentCount = 1;
			
			KShopProduct p = KShop.Instance.GetProductByID(300);
			if(p){
				p.Buy(1);
			}
			p = KShop.Instance.GetProductByID(301);
			if(p){
				p.Buy(1);
			}
			p = KShop.Instance.GetProductByID(302);
			if(p){
				p.Buy(1);
			}
		}

		// Persists currentCount under the product key, so month claims and gift counts survive a
		// restart.
		Save ();

		return true;
	}

	/// <summary>
	/// Repeats Buy() step for step with count unused. Because both overloads are overridden, the
	/// base Buy() forwarding to Buy(_packCount) reaches this same code. Calls such as p.Buy(20) go
	/// to the other product's own Buy.
	/// </summary>
	public override bool Buy (int count) {
		if (id == 517) {
			KShopPlayer player = KShop.Instance.GetPlayer(10);
			if(player != null && player.itemLocked){
				player.Buy(1);
			}
			KGameState.Coin += 88888;
			KLife.Life += 20;
			
			KShopProduct p = KShop.Instance.GetProductByID(302);
			if(p){
				p.Buy(20);
			}
		}
		if (id == 516) {
			KShopPet[] pets = KShop.Instance.GetPets();
			for (int i = 0; i < pets.Length; i++) {
				if (pets [i].itemLocked) {
					pets [i].Buy();
				} else if (pets [i].canUpgrade) {
					pets [i].Upgrade();
				}
			}
			KNGUIConfigs.hasBuyAllPets = true;
		}
		
		if (id == 502) {
			if(KConfig.Instance.GetOnlineConfig("childPackageRate") != "0"){
				foreach(KShopPlayer p in KShop.Instance.GetPlayers()) {
					int pid = p.id;
					if(pid == 2 || pid == 4 || pid == 6 || pid == 8 || pid == 12 || pid == 13 ){
						p.Buy();
					}
				}
			}
		} else if (id == 503) {
			if(KConfig.Instance.GetOnlineConfig("playerPackageRate") != "0"){
				foreach(KShopPlayer p in KShop.Instance.GetPlayers()) {
					if(p.id != 9 ){
						p.Buy();
					}
				}
			}
		} else if (id == 521) {
			if(KConfig.Instance.GetOnlineConfig("playerPackageRate") != "0"){
				foreach(KShopPlayer p in KShop.Instance.GetPlayers()) {
					if(p.id != 9 ){
						p.Buy();
					}
				}
			}
		}
		
		
		if (packType == PackType.Coin) {
			KGameState.Coin += currPackCount;
		} else if (packType == PackType.Stone) {
			KGameState.Stone += currPackCount;
		} else if (packType == PackType.Life) {
			KLife.Life += currPackCount;
		} else if (packType == PackType.CoinMonth) {
			currentCount = 30;
		} else if (packType == PackType.StoneMonth) {
			currentCount = 30;
		} else if (packType == PackType.Gift1) {
			KGameState.Coin += 1888;
			KLife.Life += 5;
			currentCount = 1;
			
			KShopProduct p = KShop.Instance.GetProductByID(300);
			if(p){
				p.Buy(3);
			}
			p = KShop.Instance.GetProductByID(301);
			if(p){
				p.Buy(3);
			}
			
		} else if (packType == PackType.Gift2) {
			KGameState.Coin += 18888;
			KLife.Life += 20;
			currentCount = 1;
			
			KShopProduct p = KShop.Instance.GetProductByID(3);
			if(p){
				p.Buy();
			}
		} else if (packType == PackType.Gift3) {
			KGameState.Coin += 480000;
			KLife.Life += 5;
			currentCount = 1;
			
			KShopProduct p = KShop.Instance.GetProductByID(300);
			if(p){
				p.Buy(20);
			}
			p = KShop.Instance.GetProductByID(301);
			if(p){
				p.Buy(20);
			}
			p = KShop.Instance.GetProductByID(302);
			if(p){
				p.Buy(20);
			}
			
			p = KShop.Instance.GetProductByID(1);
			if(p){
				p.Buy();
			}
			p = KShop.Instance.GetProductByID(2);
			if(p){
				p.Buy();
			}
			p = KShop.Instance.GetProductByID(3);
			if(p){
				p.Buy();
			}
			p = KShop.Instance.GetProductByID(207);
			if(p){
				p.Buy();
			}
			
		} else if (packType == PackType.Gift4) {
			KGameState.Coin += 5888;
			currentCount = 1;
			
			KShopProduct p = KShop.Instance.GetProductByID(300);
			if(p){
				p.Buy(1);
			}
			p = KShop.Instance.GetProductByID(301);
			if(p){
				p.Buy(1);
			}
			p = KShop.Instance.GetProductByID(302);
			if(p){
				p.Buy(1);
			}
		}
		
		Save ();
		
		return true;
	}

	/// <summary>
	/// After the base restores counts, pack 521 buys every player except 9 again on each load while
	/// KNGUIConfigs.playerPackage is true. Each of those buys saves and adds to that player's
	/// count.
	/// </summary>
	public override void Load () {
		base.Load ();

		if (id == 521) {
			if(KNGUIConfigs.playerPackage){
				foreach(KShopPlayer p in KShop.Instance.GetPlayers()) {
					if(p.id != 9 ){
						p.Buy();
					}
				}
			}
		} else if (id == 503) {
		}
		
		if (id == 502) {
		}
	}
}
