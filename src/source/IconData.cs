/*
 * A serializable bundle of Sprite references, one public field per icon, so a component that holds
 * an IconData can have every icon set and saved through the Inspector; it has no logic of its own.
 */
using UnityEngine;

// The item icons ItemInfoBox.UpdateIcon shows.
[System.Serializable]
public class IconData
{
    public Sprite axe;
    public Sprite barrel;
    public Sprite bed;
    public Sprite bench;
    public Sprite chair;
    public Sprite chest;
    public Sprite cooker;
    public Sprite crowbar;
    public Sprite defaultico;
    public Sprite fish;
    public Sprite fishing_rod;
    public Sprite free_slot;
    public Sprite hammer;
    public Sprite hand;
    public Sprite hook;
    public Sprite leaves;
    public Sprite mug;
    public Sprite nails;
    public Sprite plank;
    public Sprite potato;
    public Sprite rope;
    public Sprite scrap;
    public Sprite seed_pot;
    public Sprite seeds;
    public Sprite spear;
    public Sprite table;
    public Sprite torch;
    public Sprite water_purifier;
}
