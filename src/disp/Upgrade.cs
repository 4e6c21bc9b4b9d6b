/*
 * Holds one purchasable upgrade: its id, name, description, prerequisite id, price and whether it
 * is owned. Buy picks an effect by the upgrade's id and applies it through the shared DataStore,
 * then marks the upgrade owned. An id with an empty case, or with no case, only sets the owned
 * flag.
 */
using Pizzarian.util;

namespace Pizzarian.disp
{
  class Upgrade
  {
    private int upgradeid;
    private string name;
    private string description;
    /// <summary>
    /// Stored and exposed through Prerequisite only; Buy does not read it.
    /// </summary>
    private int prerequisite;

    /// <summary>
    /// Price, taken from the constructor's last argument j; Buy neither reads nor charges it.
    /// </summary>
    private int msrp;

    /// <summary>
    /// Starts false; only Buy sets it, and nothing here clears it.
    /// </summary>
    private bool owned;

    public Upgrade(int id, string n, string d, int pr, int j)
    {
      this.upgradeid = id;
      this.name = n;
      this.description = d;
      this.prerequisite = pr;
      this.msrp = j;
    }

    #region Getters
    public int UpgradeID
    {
      get { return upgradeid; }
    }

    public string Name
    {
      get { return name; }
    }

    public string Description
    {
      get { return description; }
    }

    public int Prerequisite
    {
      get { return prerequisite; }
    }

    public int MSRP
    {
      get { return msrp; }
    }

    public bool Owned
    {
      get { return owned; }
    }
    #endregion

    /// <summary>
    /// Buy checks neither Owned, Prerequisite nor MSRP, so a second call runs the effect again; for
    /// example, id 4 calls ChangePopularity(100) once more.
    /// </summary>
    public void Buy()
    {
      // Apply effect.
      switch (this.UpgradeID)
      {
        // ------ MINIONS ------
        // Pizza 3D-printing
        case 0:
          DataStore.SetPizzaPrintingPrice(8);
          break;
        // Improved printing
        case 1:
          DataStore.SetPizzaPrintingPrice(5);
          break;
        // Expanded universal pizza compatibility
        case 2:
          DataStore.SetPizzaPriceAdjust(5);
          break;

        // ------ POPULARITY ------
        // Tentacles
        case 4:
          DataStore.ChangePopularity(100);
          break;
        // TENTACLES!
        case 5:
          DataStore.ChangePopularity(500);
          break;
        // Shark Buddy
        case 6:
          break;

        // ------ DELETER ------
        // Improved delete button
        case 7:
          break;
        // Truck Printer Software Improvement
        case 8:
          break;
        // Evasive Maneuvers: fuel saving
        case 9:
          break;

        // ------ SHARK ------
        // Attack tyres
        case 10:
          break;
        // Trident sharpening
        case 11:
          break;
        // Mercury anti-matter missiles
        case 12:
          break;
      }

      // Set after the switch, so every id ends up owned, including ids whose case does nothing.
      this.owned = true;
    }
  }
}
