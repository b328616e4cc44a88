/*
 * Tracks the player's health, food and drink as LifeBar values and decides when and why the player
 * dies. Update drains food and drink every frame. Once either is empty, it also drains health and
 * shows a one-time warning, while onItemEaten refills the bars. Drain and damage are multiplied by
 * Main.GetDifficulityInterpreted, and gains are divided by it. When health hits zero, Update picks
 * a death message, checking shark first, then hunger, thirst and disease, and calls OnPreKilled.
 * Die later shows that message, hides the player's items, clears the held item and has MapSystem
 * restore the player.
 */
using UnityEngine;

/// <summary>
/// A value from 0 to max. It starts at 75 of 100.
/// </summary>
public class LifeBar
{
    public float max;
    public float cur;

    public LifeBar()
    {
        max = 100;
        cur = 75;
    }

    public float getFrac()
    {
        return cur / max;
    }

    /// <summary>
    /// Unlike add, set does not clamp to 0..max.
    /// </summary>
    public void set(float f)
    {
        cur = f;
    }

    /// <summary>
    /// Adds f and clamps the result into 0..max. The NaN check comes last because comparisons with
    /// NaN are false, so the clamps let NaN through. NaN becomes 50.
    /// </summary>
    public void add(float f)
    {
        cur += f;
        if (cur > max)
        {
            cur = max;
        }
        if (cur < 0)
        {
            cur = 0;
        }

        if(float.IsNaN(cur))
        {
            cur = 50;
        }
    }

    /// <summary>
    /// The exact comparison works because add clamps any underflow to exactly 0.
    /// </summary>
    public bool isZero()
    {
        if (cur == 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Raises cur to f when cur is below it, and never lowers it.
    /// </summary>
    public void setIfLower(float f)
    {
        if(cur < f)
        {
            cur = f;
        }
    }

    /// <summary>
    /// Writes max, then cur. readBinary reads them in the same order.
    /// </summary>
    public void writeBinary(System.IO.BinaryWriter bw)
    {
        bw.Write(max);
        bw.Write(cur);
    }

    public void readBinary(System.IO.BinaryReader br)
    {
        max = br.ReadSingle();
        cur = br.ReadSingle();
    }
}

public class PlayerLifeFunctionsSystem : ISystem
{
    /// <summary>
    /// The rates below are computed once when the class loads, so changing test_scale later does
    /// not change them.
    /// </summary>
    public static float test_scale = 1;
    /// <summary>
    /// At a time and difficulty factor of 1, food falls 0.1 per second and empties from 100 in 1000
    /// s. Drink falls about 0.067 per second and empties in 1500 s.
    /// </summary>
    public static float food_per_second = 0.1f * test_scale;

    public static float water_per_second = 0.1f * 2.0f / 3.0f * test_scale;

    /// <summary>
    /// Health lost per second while drink or food is empty. At factor 1, 100 health lasts about 33
    /// s of thirst or 133 s of hunger.
    /// </summary>
    public static float damage_when_thirsty =  3 * test_scale;
    public static float damage_when_hungry =  0.75f * test_scale;

    public static PlayerLifeFunctionsSystem Singleton;

    [HideInInspector]
    public LifeBar health = new LifeBar();
    [HideInInspector]
    public LifeBar food = new LifeBar();
    [HideInInspector]
    public LifeBar drink = new LifeBar();

    /// <summary>
    /// Limit the hunger and thirst warnings to one per empty spell. They clear once the bar is
    /// above zero again.
    /// </summary>
    public bool wasThirsty;
    public bool wasHungry;

    /// <summary>
    /// Set to Shark only by a shark hit that empties health. setHealth and Die reset it to Bad.
    /// </summary>
    DeathReason deathReason;
    string lastDeadReason;

    public void setHealth(float f)
    {
        health.set(f);
        deathReason = DeathReason.Bad;
    }

    public override void Init()
    {
        Singleton = this;
    }

    /// <summary>
    /// Each bite removes 20 × the difficulty factor, e.g. 40 at factor 2.
    /// </summary>
    public void onSharkDamage()
    {
        UIGamePlayMain.Singleton.OnTakeDamage();

        health.add(-20 * Main.GetDifficulityInterpreted());
        if (health.isZero())
        {
            deathReason = DeathReason.Shark;
        }
        SoundSystem.Singleton.OnHurtFromShark();
    }

    public float getFracFood()
    {
        return food.getFrac();
    }
    public float getFracDrink()
    {
        return drink.getFrac();
    }
    public float getFracHealth()
    {
        return health.getFrac();
    }


    /// <summary>
    /// Gains are divided by the difficulty factor. At factor 2, a cooked fish gives 15 health and
    /// 20 food.
    /// </summary>
    public void addDrink(float units)
    {
        drink.add(units / Main.GetDifficulityInterpreted());
    }

    public void addFood(float units)
    {
        food.add(units / Main.GetDifficulityInterpreted());
    }

    public void addHealth(float units)
    {
        health.add(units / Main.GetDifficulityInterpreted());
    }

    /// <summary>
    /// Item types not listed here change nothing.
    /// </summary>
    public void onItemEaten(ItemType t)
    {
        if(t==ItemType.CodFish||t==ItemType.TenchFish)
        {
            addHealth(5);
            addFood(15);
        }
        else if(t==ItemType.CookedCodFish||t==ItemType.CookedTenchFish)
        {
            addHealth(30);
            addFood(40);
        }
        else if(t==ItemType.Potato)
        {
            addHealth(5);
            addFood(15);
        }
        else if(t==ItemType.CookedPotato)
        {
            addHealth(15);
            addFood(25);
        }
        else if(t==ItemType.DrinkableWaterMug)
        {
            addHealth(5);
            addDrink(40);
        }
    }

    public void setDrinkIfLower(float f)
    {
        drink.setIfLower(f);
    }
    public void setFoodIfLower(float f)
    {
        food.setIfLower(f);
    }

    public string GetFormatedDeathReason()
    {
        return lastDeadReason;
    }

    public void Update()
    {
        food.add(-Time.deltaTime * Main.FixedTimeScale * food_per_second * Main.GetDifficulityInterpreted());
        drink.add(-Time.deltaTime * Main.FixedTimeScale * water_per_second * Main.GetDifficulityInterpreted());
        if (food.isZero())
        {
            health.add(-damage_when_hungry * Time.deltaTime * Main.FixedTimeScale * Main.GetDifficulityInterpreted());
            if (!wasHungry)
            {
                UIGamePlayMain.Singleton.API_ShowNotification("You are very hungry. You should get some food!");
                wasHungry = true;
            }
        }
        else
        {
            wasHungry = false;
        }

        if (drink.isZero())
        {
            health.add(-damage_when_thirsty * Time.deltaTime * Main.FixedTimeScale * Main.GetDifficulityInterpreted());
            if (!wasThirsty)
            {
                UIGamePlayMain.Singleton.API_ShowNotification("You are very thirsty. You should get some drink!");
                wasThirsty = true;
            }
        }
        else
        {
            wasThirsty = false;
        }

        // Runs on every frame in which health is zero.
        if(health.isZero())
        { 
            // A shark death wins over the other causes. With health at zero, the health branch
            // catches anything that is not shark, hunger or thirst.
            if(deathReason==DeathReason.Shark)
            {
                lastDeadReason = "You’ve been killed by a shark!";
                ScoreSystem.ReportFinishedAchievment(GameAchievment.GetKilledByShark);
            }
            else if(food.isZero())
            {
                    lastDeadReason = "You’ve died out of hunger!";
            }
            else if(drink.isZero())
            {
                lastDeadReason = "You’ve died out of thirst!";
            }
            else if(health.isZero())
            {
                    lastDeadReason = "You’ve died due to diseases!";
            }
            else
            {
                    lastDeadReason = "You are dead!";
            }
            UIGamePlayMain.Singleton.OnPreKilled();
        }
    }

    /// <summary>
    /// A new map starts with all three bars full.
    /// </summary>
    public void onMapCreated()
    {
        health.set(100);
        food.set(100);
        drink.set(100);
    }

    /// <summary>
    /// Shows the lastDeadReason set by Update, then resets the cause so a later death is judged
    /// afresh.
    /// </summary>
    public void Die()
    {
        UIGamePlayMain.Singleton.API_ShowNotification(lastDeadReason + " You've lost all your items!");

        PlayerSystem.Singleton.hideAllStuff();
        PlayerSystem.Singleton.setActiveItem(ItemType.None, false);

        MapSystem.Singleton.restorePlayerAfterDeath();

        deathReason = DeathReason.Bad;
    }
}
