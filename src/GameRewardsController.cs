using System.Collections.Generic;
using UnityEngine;

//Контроллер игровых наград за действия персонажа. Принимает решение о выдачи награды за конкретное событие. Ориентируется на настройки, которые получает из облака.
//Инкапсулирует настройки наград в себя, поэтому остальные объекты могут не знать о значениях всех наград.
//Автоматический способ получения объекта в любом месте: GameRewardsController.Instance.
//Регистрация в контроллере осуществляется в коде.

public class GameRewardsController : MonoBehaviour {
	static GameRewardsController instance;

	[Header("Награды за действия. Подгружаются из облака.")]
	public List<Reward> rewards;

	public static GameRewardsController Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<GameRewardsController>();
			}
			return instance;
		}
	}

	void Start() {
		LoadGameRewards();
		// Rewards must be loaded before listeners can pay out, and listeners need Player.Instance
		// to exist by Start.
		SetListeners();
	}

	public void LoadGameRewards() {
		// Cloud rows overwrite the value of a reward with the same name and append unknown names,
		// so inspector defaults survive only when the sheet lacks them. A null sheet leaves the
		// list untouched.
		BaseCloudData[] serverData = CloudOutput.ReadSheet<BaseCloudData>(GameManager.balanceSheetId, "GameRewards");
		if(serverData!=null) {
			foreach (BaseCloudData data in serverData) {
				Reward reward = rewards.Find(o=>o.name.Equals(data.name));
				if(reward!=null) {
					reward.value = data.value;
				}
				else {
					rewards.Add(new Reward(data.name, data.value));
				}
			}
		}
	}

	public void GetReward(string rewardName) {
		// Name lookup is exact and case-sensitive. The first match wins if a name appears twice.
		Reward reward = rewards.Find(o=>o.name.Equals(rewardName));
		if(reward!=null) {
			print("Game reward: "+rewardName+" ("+reward.value+")");
			GameManager.Instance.AddMoney(reward.value);
		}
		else {
			Debug.LogError("Game reward "+rewardName+" not found!");
		}
	}			
		
	void SetListeners() {
		Player player = Player.Instance;

		AttackAbility attackAbility = player.GetAbility<AttackAbility>();
		if(attackAbility!=null) {			
			attackAbility.Kill += OnKill;
		}

		SuperAttackAbility superAttackAbility = player.GetAbility<SuperAttackAbility>();
		if(superAttackAbility!=null) {
			superAttackAbility.Kill += OnKill;
		}

		MakeChildAbility makeChildAbility = player.GetAbility<MakeChildAbility>();
		if(makeChildAbility!=null) {
			makeChildAbility.Done += OnMakeChild;
		}

        EatAbility eatAbility = player.GetAbility<EatAbility>();
        if (eatAbility != null)
        {
            eatAbility.AteFood += OnAteFood;
        }
    }

	void OnMakeChild() {		
		GetReward("makeChild");
	}

	void OnAteFood(Food food) {
		//Если капкан активирован - не даём вознаграждений за еду.
		if(GameManager.Instance.IsAngryAnimal) {
			return;
		}

		if(food.isSpecial) {
			GetReward("eatSpecialFood");
		}
		else {
			GetReward("eatFood");
		}
	}

	void OnKill(Animal attackedAnimal) {
		if(attackedAnimal==null) {
			Debug.Log("Killed animal is null!");
			return;
		}
		
		//Если кровожадное животное - увеличим счётчик убийств для рекордов.
		if(GameManager.Instance.IsAngryAnimal) {
			RecordsCounter.Instance.killedAnimals++;
		}
		
		bool attackedAnimalIsAgressive = attackedAnimal.GetAbility<AgressiveAbility>()!=null;
		bool attackedAnimalIsNeutral = attackedAnimal.GetAbility<NeutralAbility>()!=null;

		// An animal counts as peaceful when it lacks AgressiveAbility or has NeutralAbility, so a
		// neutral boss pays the peaceful reward, not killBoss.
		if(!attackedAnimalIsAgressive || attackedAnimalIsNeutral) {
			GetReward("killPeacefulAnimal");

			//Начисление очков для рекорда.
			if(GameManager.Instance.IsAngryAnimal) {
				RecordsCounter.Instance.killedReward++;
			}
		}
		else if(attackedAnimal.GetAbility<BossAbility>()!=null) {
			GetReward("killBoss");
			
			//Начисление очков для рекорда.
			if(GameManager.Instance.IsAngryAnimal) {
				// Record points per kill: peaceful 1, boss 10, aggressive 1.5. They are counted
				// only while IsAngryAnimal is set.
				RecordsCounter.Instance.killedReward+=10f;
			}
		}
		else {
			GetReward("killAgressiveAnimal");
			
			//Начисление очков для рекорда.
			if(GameManager.Instance.IsAngryAnimal) {
				RecordsCounter.Instance.killedReward+=1.5f;
			}
		}
	}

	[System.Serializable]
	public class Reward {
		public string name;
		public int value;

		public Reward(string _name, int _value) {
			name = _name;
			value = _value;
		}
	}	
}
