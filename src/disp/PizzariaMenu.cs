/*
 * Runs the pizzeria screen: preparing and launching a delivery, buying upgrades and showing play
 * statistics. A launch goes through stages. Vehicle choice sets deliveryvehicle. Delivery
 * selection works out per-moon order limits. The printer step receives the chosen moons and pizza
 * counts. Bay selection fills cargo slots with pizzas and lets inventory items fill the rest.
 * Confirmation leads to LaunchMission, which loads the vehicle, charges for printing and starts
 * the mission. Later stages read fields set by earlier ones, so they depend on that order. The
 * upgrade path keeps upgradelist parallel to the entries of upgrademenu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Pizzarian.util;

namespace Pizzarian.disp
{
	class PizzariaMenu : Menu
	{
		/// <summary>
		/// Size of the main menu and info box; also used as offsets for other panels, such as the
		/// info box's vertical position and the confirmation menu's x position.
		/// </summary>
		protected const int MAINX = 112;
		protected const int MAINY = 72;
		/// <summary>
		/// Size of the top text panel and of most submenus; PHEIGHT+PY*2 is the y position where
		/// the lower panels start.
		/// </summary>
		protected const int PWIDTH = 176, PHEIGHT = 120;
		protected const int DESCWIDTH = 256, DESCHEIGHT = 112;
		
		protected const int PX = 4, PY = 2;
		
		/// <summary>
		/// main is the top panel and info is the currency and market share box under the menu; both
		/// are drawn after the base menu.
		/// </summary>
		TextContainer info, main;
		/// <summary>
		/// baymenu is kept so later calls can edit its selected slot; upgrademenu is kept so
		/// purchases can insert and remove entries in place.
		/// </summary>
		Menu baymenu, upgrademenu;
		/// <summary>
		/// Same order as upgrademenu's entries, so index i in one matches index i in the other when
		/// enabling or disabling by price.
		/// </summary>
		List<Upgrade> upgradelist;
				
		/// <summary>
		/// Set by OpenDeliverySelect and read by every later launch stage, so those stages must not
		/// run before it.
		/// </summary>
		int deliveryvehicle;
		/// <summary>
		/// moons and pizzas are parallel arrays passed to OpenPizzaPrinter: pizzas[k] is the count
		/// ordered for moons[k].
		/// </summary>
		int[] moons, pizzas;
		int totalpizzas;
		/// <summary>
		/// One entry per cargo bay slot; null means the slot is empty.
		/// </summary>
		Item[] bayitems;
		
		
		public PizzariaMenu() : base(new string[]{LocalizationHandler.GetPhrase("psdata"), LocalizationHandler.GetPhrase("pupgrade"), LocalizationHandler.GetPhrase("plaunch"), LocalizationHandler.GetPhrase("exit")},
									 new string[]{"3:0", "2:0", "1:0", "9:0|x:Map|c:0"},
									 Menu.Layout.Vertical, new Point(PX, PHEIGHT+PY*2), new Point(MAINX, MAINY))
		{
			main = new TextContainer("", new Point(PWIDTH, PHEIGHT), new Point(PX, PY));
			// Shows currency on one line and market share formatted "00.0" on the next, so 7.2
			// becomes "07.2%"; the box is MAINX wide and DESCHEIGHT-MAINY (40) high.
			info = new TextContainer("$"+DataStore.GetPlayerCurrency()+'\n'+LocalizationHandler.GetPhrase("pmshare")+" "+DataStore.GetMarketShare().ToString("00.0")+"%", new Point(MAINX, DESCHEIGHT-MAINY), new Point(PX, PHEIGHT+PY*2+MAINY));
			
			// If the player cannot pay for even one pizza, the launch entry (index 2) is
			// relabelled with the price and disabled.
			if(DataStore.GetPlayerCurrency() < DataStore.GetPizzaPrintingPrice())
			{
				items[2].SetText(LocalizationHandler.GetPhrase("pjneeded", DataStore.GetPizzaPrintingPrice().ToString()));
				DisableItem(2);
			}
			
			DialogHandler.TutorialTrigger("t17");
		}
		
		public void OpenLaunchMenu()
		{
			// When no vehicles are owned, nothing opens.
			List<Vehicle> processed = DataStore.GetOwnedVehicles();
			
			if(processed.Count > 0)
			{
				Image[] images = new Image[processed.Count];
				string[] choicesactions = new string[processed.Count],
						 descriptions = new string[processed.Count];
				int select = 0;
			
				for(int i = 0; i < processed.Count; i++)
				{
					Image x = new Image(Loader.LoadTexture("Icons"), 0, 0);
					// Icon column is VehicleID*32; the row is chosen by paint option parity, so
					// even and odd paints use two different rows.
					x.SetSource(processed[i].VehicleID*32, processed[i].Paint.OptionID%2*32, 32, 32);
					images[i] = x;
					choicesactions[i] = "1:1`"+processed[i].VehicleID;
					descriptions[i] = processed[i].TechnicalSpecs;
					
					// Preselects the vehicle currently in use; with several in use, the last one
					// found wins, and with none the first entry is selected.
					if(processed[i].InUse)
						select = i;
				}
				
				Menu menu = new Menu(images, choicesactions, descriptions, new Rectangle(PX, PHEIGHT+PY*2, 256, 112), Menu.Layout.Horizontal, new Point(PX, PY), new Point(PWIDTH,54));
				menu.ShowBackground = false;
				menu.IsSkippable = true;
				menu.SetMenuPadding(new Point(2,4));
				menu.SetInitiator(this);
				menu.SetSelect(select);
			
				// Opening the delivery menu right after this one stacks it on top, so a
				// single-vehicle player never has to make a choice here.
				DialogHandler.OpenMenu(menu);
				
				//if they only have one ship, skip ship select
				if(processed.Count == 1)
				 	OpenDeliverySelect(processed[0].VehicleID);
				
				if(DialogHandler.TutorialState == "t19")
					DialogHandler.TutorialTrigger("t19");
				else
					DialogHandler.TutorialJump("t20");
			}
		}
		
		/// <summary>
		/// Works out how many deliveries each of the four moons will accept from popularity and
		/// distance, then caps the pizza total by bay space and affordable printing.
		/// </summary>
		public void OpenDeliverySelect(int vid)
		{
			deliveryvehicle = vid;
			
			int mooncount = 4;
			int pop = DataStore.GetPopularity();
			int totaldeliveries = 0;
			
			int[] dist = new int[mooncount];
			int[] deliveries = new int[mooncount];
			
			for(int i = 0; i < mooncount; i++)
			{
				// Does not depend on i. It is log10(pop/250) but never below 0.5. For pop 1000,
				// log10(4) is about 0.602.
				float logscale = (float)Math.Max(Math.Log10(pop/250.0f), 0.5);
				
				// Distance measured from index mooncount (4), the same starting point
				// OpenLaunchConfirmation uses for a route's first leg.
				dist[i] = Physics.CalculateDistance(mooncount, i);
								
				//popularity score must be at least a third of the distance
				if(pop < dist[i] / 3)
					deliveries[i] = 0;
				else
					deliveries[i] = (int)MathHelper.Clamp(((pop/250/logscale) - (MathHelper.Clamp(dist[i]/2, 300, 1500)/200.0f*logscale))/logscale, 5, 99);
				
				// Every moon either fails the distance check (0) or gets at least 5, so the total
				// is zero only when all four fail.
				totaldeliveries += deliveries[i];
			}
			
			//if you have bad popularity / sales infrastructure, maybe you can only deliver a few pizzas to one moon
			if(totaldeliveries == 0)
			{
				// Finds the nearest moon by distance; ties keep the lower index.
				int closest = 0;
				
				for(int i = 1; i < mooncount; i++)
					closest = dist[i] < dist[closest] ? i : closest;
				
				deliveries[closest] = 5;
				totaldeliveries = 5;
			}
			
			int bays = DataStore.GetVehicleByID(deliveryvehicle).BayCapacity;
			// Pizzas per bay slot: 99 with upgrade 9, double the pizza stack size with upgrade 8,
			// otherwise one stack.
			int fillrate = DataStore.HaveUpgrade(9) ? 99 : DataStore.HaveUpgrade(8) ? DataStore.GetItemByID(1).MaxCount*2 : DataStore.GetItemByID(1).MaxCount;
						
			int maxpizzas = bays*fillrate;
			// Caps the total by what can be printed. Example: 3 bays of 10 at price 5 with 100
			// currency: 150 > 100, so the cap becomes 100/5 = 20.
			maxpizzas = maxpizzas*DataStore.GetPizzaPrintingPrice() > DataStore.GetPlayerCurrency() ? DataStore.GetPlayerCurrency()/DataStore.GetPizzaPrintingPrice() : maxpizzas;
			
			NumberMenu menu = new NumberMenu(
				new string[]{LocalizationHandler.GetPhrase("io"), LocalizationHandler.GetPhrase("europa"), LocalizationHandler.GetPhrase("ganymede"), LocalizationHandler.GetPhrase("calisto")},
				deliveries,
				"2:0",
				new string[]{LocalizationHandler.GetPhrase("pdeliveriestoaccept", LocalizationHandler.GetPhrase("io")), LocalizationHandler.GetPhrase("pdeliveriestoaccept", LocalizationHandler.GetPhrase("europa")), LocalizationHandler.GetPhrase("pdeliveriestoaccept", LocalizationHandler.GetPhrase("ganymede")), LocalizationHandler.GetPhrase("pdeliveriestoaccept", LocalizationHandler.GetPhrase("calisto"))},
				new Rectangle(PX, PHEIGHT+PY*2, DESCWIDTH, DESCHEIGHT),
				false, 0, maxpizzas,
				new Point(8,44), new Point(172, 80));
			menu.ShowBackground = false;
			menu.IsSkippable = true;
			// Moons that accept no deliveries cannot be chosen.
			for(int i = 0; i < mooncount; i++)
				if(deliveries[i] == 0)
					menu.DisableItem(i);
			menu.SetInitiator(this);
			menu.SetValueSymbol(DialogHandler.PIZZA);
			menu.SetFont(DialogHandler.Font);
			
			DialogHandler.OpenMenu(menu);
		}
		
		/// <summary>
		/// Receives the chosen moons and per-moon pizza counts, keeps them for the launch stages,
		/// and opens the printing quantity menu unless nothing was ordered.
		/// </summary>
		public void OpenPizzaPrinter(int[] m, int[] p)
		{
			moons = m;
			pizzas = p;
			
			int total = 0;
			for(int i = 0; i < pizzas.Length; i++)
				total += pizzas[i];
			
			if(total == 0)
			{
				// With nothing ordered, only a notice opens and the stored moons and pizzas are
				// left as given.
				DialogHandler.OpenDialogWithMenu(LocalizationHandler.GetPhrase("patleastone"), new string[]{LocalizationHandler.GetPhrase("ok")}, new string[]{"c:0"}, Location.BottomMiddle, Menu.Layout.Horizontal);
			}
			else
			{
				if(DialogHandler.TutorialMode)
				{
					// In the tutorial, an order under 10 pizzas jumps to another tutorial step and
					// returns without opening the printer.
					if(total < 10)
					{
						DialogHandler.TutorialJump("w01");
						return;
					}
				}
			
				int bays = DataStore.GetVehicleByID(deliveryvehicle).BayCapacity;
				int fillrate = DataStore.HaveUpgrade(9) ? 99 : DataStore.HaveUpgrade(8) ? DataStore.GetItemByID(1).MaxCount*2 : DataStore.GetItemByID(1).MaxCount;
								
				int maxpizzas = bays*fillrate;
				// Same cap as in OpenDeliverySelect, written with the comparison reversed; the
				// result is identical.
				maxpizzas = maxpizzas*DataStore.GetPizzaPrintingPrice() <= DataStore.GetPlayerCurrency() ? maxpizzas : DataStore.GetPlayerCurrency()/DataStore.GetPizzaPrintingPrice();
				
				NumberMenu menu = new NumberMenu(
					new string[]{LocalizationHandler.GetPhrase("pptoprint")},
					new int[]{DataStore.GetPizzaPrintingPrice()},
					"3:0",
					new string[]{LocalizationHandler.GetPhrase("ppizzastoprint")},
					new Rectangle(PX, PHEIGHT+PY*2, DESCWIDTH, DESCHEIGHT),
					true, total, maxpizzas,
					new Point(8, MAINY+24), new Point(172, 32));
				menu.ShowBackground = false;
				menu.IsSkippable = true;
				menu.SetInitiator(this);
				
				DialogHandler.OpenMenu(menu);
				
				if(DialogHandler.TutorialState == "w01" ||
				   DialogHandler.TutorialState == "t19" ||
				   DialogHandler.TutorialState == "t20" ||
				   DialogHandler.TutorialState == "t22" ||
				   DialogHandler.TutorialState == "t23")
					DialogHandler.TutorialJump("t21");
			}
		}
		
		/// <summary>
		/// Adds p pizzas to the chosen vehicle's bays, one fill-rate chunk per slot, then opens the
		/// bay grid so the remaining empty slots can take inventory items.
		/// </summary>
		public void OpenBaySelect(int p)
		{
			// Non-pizza items placed in an earlier pass were taken from inventory, so they are
			// returned before bayitems is rebuilt. Pizzas were never taken from inventory and are
			// not returned.
			if(bayitems != null)
				for(int i = 0; i < bayitems.Length; i++)
					if(bayitems[i] != null && bayitems[i].Name != "Pizza")
						DataStore.AddItemToInventory(bayitems[i].Name, bayitems[i].Count);
			
			totalpizzas = p;
			
			Vehicle processed = DataStore.GetVehicleByID(deliveryvehicle);
			bayitems = new Item[processed.BayCapacity];
			// One entry per slot plus a final finalize entry at index BayCapacity.
			Image[] images = new Image[processed.BayCapacity+1];
			string[] choicesactions = new string[processed.BayCapacity+1],
					 descriptions = new string[processed.BayCapacity+1];
			
			Item pizza = DataStore.GetItemByID(1);
			int fillrate = DataStore.HaveUpgrade(9) ? 99 : DataStore.HaveUpgrade(8) ? pizza.MaxCount*2 : pizza.MaxCount;
			int selection = 0;
			
			for(int i = 0; i < processed.BayCapacity; i++)
			{
				Image x = new Image(Loader.LoadTexture("Icons"), 0, 0);
				// Example with 25 pizzas, fill rate 10 and 4 slots: slots 0 and 1 get 10, slot 2
				// gets 25%10 = 5, and slot 3 fails 2 >= 3 and stays empty, so selection ends at 3.
				if(totalpizzas/fillrate >= i)
				{	
					selection++;
					int count = selection*fillrate <= totalpizzas ? fillrate : totalpizzas%fillrate;
					
					if(count > 0)
					{
						Item copy = pizza.Copy();
						copy.Count = count;
						bayitems[i] = copy;
						x.SetSource(32, 256, 32, 32);
						x.SetSubtitle(count.ToString());
					}
					else 
					{
						// When the total is an exact multiple, e.g. 20 at rate 10, slot 2 passes
						// the check but gets 20%10 = 0, so it is left empty and the count is
						// undone.
						selection--;
						x.SetSource(0, 256, 32, 32);
					}
				}
				else
					x.SetSource(0, 256, 32, 32);
				
				images[i] = x;
				// The action flag is 1 for slots holding pizzas and 0 for empty ones.
				choicesactions[i] = "4:"+(selection > i ? 1 : 0);
				descriptions[i] = selection <= i ? LocalizationHandler.GetPhrase("pnoitem") : pizza.Name+"\n\n"+pizza.Description;
			}
			
			Image y = new Image(Loader.LoadTexture("Icons"), 0, 0);
			y.SetSource(0, 288, 32, 32);
			images[processed.BayCapacity] = y;
			choicesactions[processed.BayCapacity] = "6:0";
			descriptions[processed.BayCapacity] = LocalizationHandler.GetPhrase("pfinalize");
			
			baymenu = new Menu(images, choicesactions, descriptions, new Rectangle(PX, PHEIGHT+PY*2, DESCWIDTH, DESCHEIGHT), Menu.Layout.Horizontal, new Point(PX, PY), new Point(PWIDTH,PHEIGHT));
			baymenu.IsSkippable = true;
			baymenu.SetMenuPadding(new Point(2,4));
			baymenu.SetInitiator(this);
			
			//fill in the closest chunks automatically
			for(int i = 0; i < selection; i++)
			 	baymenu.DisableItem(i);
				
			//place the selection at the first empty chunk
			baymenu.SetSelect(selection);
			DialogHandler.OpenMenu(baymenu);
			
			//and if the bay is full already, just take off!
			if(selection == processed.BayCapacity)
				OpenLaunchConfirmation();
			
			DialogHandler.TutorialTrigger("t21");
		}
		
		/// <summary>
		/// Lists a keep-empty choice followed by every inventory item split into stacks of at most
		/// its MaxCount; each choice's action string carries the item ID and stack size.
		/// </summary>
		public void OpenItemSelect(int pos)
		{
			Dictionary<string, int> inventory = DataStore.GetInventory();
			List<Image> imgs = new List<Image>();
			List<string> choices = new List<string>();
			List<string> descs = new List<string>();
			
			Image c = new Image(Loader.LoadTexture("Icons"), 0, 0);
			c.SetSource(0, 256, 32, 32);
			imgs.Add(c);
			choices.Add("5:0`0|c:0");
			descs.Add(LocalizationHandler.GetPhrase("pkeepempty"));
			
			foreach(string n in inventory.Keys)
			{
				Item current = DataStore.GetItem(n);
				
				//separate out each max possible item stack as its own selection
				int stacks = (int)Math.Ceiling((double)inventory[n]/current.MaxCount);
				
				for(int i = 1; i <= stacks; i++)
				{
					int count = i*current.MaxCount <= inventory[n] ? current.MaxCount : inventory[n]%current.MaxCount;
					
					c = new Image(Loader.LoadTexture("Icons"), 0, 0);
					c.SetSource(current.ItemID*32, 256, 32, 32);
					c.SetSubtitle(count.ToString());
					imgs.Add(c);
					choices.Add("5:"+current.ItemID+"`"+count+"|c:0");
					descs.Add(n+"\n\n"+current.Description);
				}
			}
			
			Menu menu = new Menu(imgs.ToArray(), choices.ToArray(), descs.ToArray(),
								 new Rectangle(PX, PHEIGHT+PY*2, DESCWIDTH, DESCHEIGHT), Menu.Layout.Horizontal, new Point(PX, PY+40), new Point(PWIDTH,54));
			menu.ShowBackground = false;
			menu.IsSkippable = true;
			menu.SetMenuPadding(new Point(2,4));
			menu.SetInitiator(this);
			
			
			DialogHandler.OpenMenu(menu);
		}
		
		/// <summary>
		/// Changes the selected bay slot in baymenu: a positive item ID and count place that item
		/// there; anything else empties the slot. Either way the slot's previous contents go back
		/// to inventory first.
		/// </summary>
		public void UpdateBayMenuItem(int itemid, int count)
		{
			if(itemid > 0 && count > 0)
			{
				Item pizza = DataStore.GetItemByID(itemid);
				Image i = new Image(Loader.LoadTexture("Icons"), 0, 0);
				i.SetSource(pizza.ItemID*32, 256, 32, 32);
				i.SetSubtitle(count.ToString());
				baymenu.SelectedItem.SetImage(i);
				baymenu.SelectedItem.SetDescription(pizza.Name+"\n\n"+pizza.Description);
					

				//if the slot was not originally empty, reabsorb the originally placed pizzas into the inventory
				if(bayitems[baymenu.SelectedIndex] != null)
					DataStore.AddItemToInventory(bayitems[baymenu.SelectedIndex].Name, bayitems[baymenu.SelectedIndex].Count);
				
				//and put the new stuff in
				Item newitem = pizza.Copy();
				newitem.Count = count;
				bayitems[baymenu.SelectedIndex] = newitem;
				DataStore.RemoveItemFromInventory(newitem.Name, count);
				
				if(newitem.Name == "Sparklers")
					DialogHandler.TutorialTrigger("t22");
			}
			else
			{
				Image i = new Image(Loader.LoadTexture("Icons"), 0, 0);
				i.SetSource(0, 256, 32, 32);
				baymenu.SelectedItem.SetImage(i);
				baymenu.SelectedItem.SetDescription(LocalizationHandler.GetPhrase("pnoitem"));
				
				//if the slot was not originally empty, reabsorb the originally placed pizzas into the inventory
				if(bayitems[baymenu.SelectedIndex] != null)
					DataStore.AddItemToInventory(bayitems[baymenu.SelectedIndex].Name, bayitems[baymenu.SelectedIndex].Count);
				
				bayitems[baymenu.SelectedIndex] = null;
			}
			
			baymenu.UpdateDescription();
		}
		
		/// <summary>
		/// Shows the vehicle's durability, the route in travel order with the pizzas for each stop,
		/// leg and total distances, and a yes/no prompt.
		/// </summary>
		public void OpenLaunchConfirmation()
		{
			Vehicle current = DataStore.GetVehicleByID(deliveryvehicle);
			
			string size = "";
			
			for(int i = 0; i < current.CurrentDurability; i++)
				size += DialogHandler.HP;

			string moonsummary = "",
				   delisummary = "";
			int dist = 0;
			
			//reverse hamiltonian (tsp) path
			int[] optimum = Physics.CalculateShortestRoute(moons);
			
			//because the destinations screw up after optimization
			for(int i = 0; i < optimum.Length; i++)
			{
				int index = 0;
				for(int j = 0; j < moons.Length; j++)
					if(moons[j] == optimum[i])
					{
						index = j;
						break;
					}
				
				// The first leg starts from point 4, the same origin used for delivery limits;
				// each later leg runs from the previous stop.
				int currdist = Physics.CalculateDistance(i == 0 ? 4 : optimum[i-1], optimum[i]);
				// Each stop adds a newline, and each leg distance adds one too, so the
				// right-justified distance box lines up row by row with the stop names.
				moonsummary += " " + '\n' + 
							   (optimum[i] == 0 ? DialogHandler.MOONIO+" "+LocalizationHandler.GetPhrase("io")+": " :
								optimum[i] == 1 ? DialogHandler.MOONEUROPA+" "+LocalizationHandler.GetPhrase("europa")+": " :
								optimum[i] == 2 ? DialogHandler.MOONGANYMEDE+" "+LocalizationHandler.GetPhrase("ganymede")+": " :
												  DialogHandler.MOONCALISTO+" "+LocalizationHandler.GetPhrase("calisto")+": ")
								+pizzas[index]+DialogHandler.PIZZA;
				delisummary += "\n"+currdist+LocalizationHandler.GetPhrase("sm");

				dist += currdist;
			}
						 
			// The three boxes share position and size; each starts with the same blank lines so
			// their rows stay aligned over the backgrounded info box.
			DialogBox info = new DialogBox(" "+'\n'+'\n'+'\n'+'\n'+size, new Point(104, 12), new Point(192, 144));
			info.SetJustification(DialogBox.Justification.Centered);
			info.SetFont(DialogHandler.SmallOutlinedFont);
			
			DialogBox deli = new DialogBox(" "+'\n'+'\n'+'\n'+'\n'+moonsummary+'\n'+'\n'+LocalizationHandler.GetPhrase("ptotaldistance")+dist+LocalizationHandler.GetPhrase("sm"), new Point(104, 12), new Point(192, 144));
			deli.ShowBackground = false;
			deli.SetFont(DialogHandler.Font);
			
			DialogBox dela = new DialogBox(" "+'\n'+'\n'+'\n'+'\n'+delisummary, new Point(104, 12), new Point(192, 144));
			dela.SetFont(DialogHandler.Font);
			dela.ShowBackground = false;
			dela.SetJustification(DialogBox.Justification.Right);
			
			info.AddImage(current.Icon, Location.TopMiddle);
			
			DialogHandler.OpenDialog(info);
			DialogHandler.OpenDialog(deli);
			DialogHandler.OpenDialog(dela);
			DialogHandler.OpenDialogWithMenu(LocalizationHandler.GetPhrase("pacceptsetup"), new string[]{LocalizationHandler.GetPhrase("yes"), LocalizationHandler.GetPhrase("no")}, new string[]{"7:0|c:-4", "c:-4"}, Location.BottomMiddle, Menu.Layout.Horizontal, new Point(MAINY, 160), new Point(DESCWIDTH, 40));
			Menu menufromdialog = (Menu)DialogHandler.CurrentDialog;
			menufromdialog.SetInitiator(this);
			
			deli.Proceed();
			dela.Proceed();
		}
		
		/// <summary>
		/// Loads the vehicle, charges for printing and books the order before requesting the
		/// mission start; bayitems, totalpizzas, moons and pizzas must already be set by the
		/// earlier stages.
		/// </summary>
		public void LaunchMission()
		{
			DataStore.GetActor(10).SetValue(0, 4);
			DialogHandler.CloseAll();
			
			int index = 0;
			Vehicle processed = DataStore.GetVehicleByID(deliveryvehicle);
			
			// Non-null slots are packed into consecutive bay positions from 0, so empty slots
			// leave no gaps.
			for(int i = 0; i < bayitems.Length; i++)
				if(bayitems[i] != null)
				{
					processed.PlaceItemInBay(bayitems[i], index++);
				}		
			
			// Charges for every printed pizza (totalpizzas); TotalDeliveries below counts only the
			// pizzas ordered per moon.
			DataStore.ChangePlayerCurrency(totalpizzas*-DataStore.GetPizzaPrintingPrice());
			
			int ordered = 0;
			for(int i = 0; i < pizzas.Length; i++)
				ordered += pizzas[i];
			
			DataStore.TotalDeliveries += ordered;
			
			DataStore.Missions++;

			TheGame.RequestMissionStart(moons, pizzas, deliveryvehicle);
			
			if(DialogHandler.TutorialMode)
			{
				DialogHandler.TutorialHideCursor();
				DialogHandler.TutorialSkip();
				DialogHandler.TutorialSkip();
			}
		}
		
		/// <summary>
		/// Lists new upgrades whose prerequisite is -1 or already owned, and disables those costing
		/// more than current currency. When none are new, nothing opens.
		/// </summary>
		public void OpenUpgradeMenu()
		{
			List<Upgrade> available = DataStore.GetNewUpgrades();
			
			if(available.Count > 0)
			{
				List<Image> images = new List<Image>();
				List<string> choicesactions = new List<string>(),
						 	 descriptions = new List<string>();
				List<int> disable = new List<int>();
				upgradelist = new List<Upgrade>();
			
				int count = 0;
				foreach(Upgrade u in available)
				{	
					if(u.Prerequisite == -1 || DataStore.HaveUpgrade(u.Prerequisite))
					{
						Image x = new Image(Loader.LoadTexture("Icons"), 0, 0);
						// Ten icons per row from y 192: ID 13 maps to x 96, y 224.
						x.SetSource(u.UpgradeID%10*32, u.UpgradeID/10*32+192, 32, 32);
						images.Add(x);
						choicesactions.Add("1:2`"+u.UpgradeID);
						descriptions.Add(u.Name+": $"+u.MSRP+"\n\n"+u.Description);
						upgradelist.Add(u);
						
						if(u.MSRP > DataStore.GetPlayerCurrency())
							disable.Add(count);
						
						count++;
					}
				}
				
				upgrademenu = new Menu(images.ToArray(), 
										choicesactions.ToArray(), 
										descriptions.ToArray(), 
										new Rectangle(PX, PHEIGHT+PY*2, DESCWIDTH, DESCHEIGHT), 
										Menu.Layout.Grid, new Point(PX, PY), new Point(PWIDTH,PHEIGHT));
				upgrademenu.ShowBackground = false;
				upgrademenu.IsSkippable = true;
				upgrademenu.SetMenuPadding(new Point(2,4));
				upgrademenu.SetInitiator(this);
				
				foreach(int i in disable)
					upgrademenu.DisableItem(i);
			
				DialogHandler.OpenMenu(upgrademenu);
				
				DialogHandler.TutorialTrigger("t18");
			}
		}
		
		public void OpenUpgradeConfirmation(int id)
		{
			int triggertype = DataStore.GetActor(10).GetValue(0);
			// Builds the tutorial action string; an extra segment is appended only when the value
			// read from actor 10 is not 5.
			string tutorialaction = "a:0`5`10|a:4`0`10"+(triggertype != 5 ? "|a:5`"+triggertype+"`10" : "");
				
			Upgrade processed = DataStore.GetUpgradeByID(id);
			DialogHandler.OpenDialogWithMenu(LocalizationHandler.GetPhrase("pupgradeconfirm", processed.Name.ToLower(), processed.MSRP.ToString()),
											 new string[]{LocalizationHandler.GetPhrase("yes"), LocalizationHandler.GetPhrase("no")},
											 new string[]{"8:"+id+"|"+tutorialaction+"|c:0", "c:0"},
											 Location.BottomMiddle, Menu.Layout.Horizontal);
			Menu menu = (Menu)DialogHandler.CurrentDialog;
			menu.SetInitiator(this);
		}
				
		/// <summary>
		/// Buys the upgrade, charges its MSRP, and rebuilds upgrademenu in place, keeping
		/// upgradelist in step and refreshing affordability and the info box.
		/// </summary>
		public void PurchaseUpgrade(int id)
		{
			Upgrade processed = DataStore.GetUpgradeByID(id);
			
			processed.Buy();
			DataStore.ChangePlayerCurrency(-processed.MSRP);
			
			List<Upgrade> available = DataStore.GetNewUpgrades();
			
			int count = 0;
			foreach(Upgrade u in available)
			{	
				if(u.Prerequisite == -1 || DataStore.HaveUpgrade(u.Prerequisite))
					count++;
			}
		
			// When no unlocked upgrade is left to buy, the main menu's upgrade entry (index 1) is
			// disabled.
			if(count == 0)
			{
				DisableItem(1);
				
				if(SteamHandler.CanWeSteam)
					SteamHandler.RequestAchievementAssignment("a_allupgrades");
			}
			
			count = 0;
			foreach(Upgrade u in DataStore.UpgradesRequiringID(id))
			{	
				Image x = new Image(Loader.LoadTexture("Icons"), 0, 0);
				x.SetSource(u.UpgradeID%10*32, u.UpgradeID/10*32+192, 32, 32);
				// Each newly unlocked upgrade is inserted at the selected index, pushing the
				// bought entry one place right each time. Later inserts end up before earlier
				// ones.
				upgrademenu.AddItem(upgrademenu.SelectedIndex, x, "1:2`"+u.UpgradeID, u.Name+": $"+u.MSRP+"\n\n"+u.Description);
				upgradelist.Insert(upgrademenu.SelectedIndex, u);
				
				count++;
			}
			
			// Example: bought entry at 2 with two inserts now sits at 2+2 = 4, which is why count
			// is added.
			upgrademenu.RemoveItem(upgrademenu.SelectedIndex + count);
			// Removes by reference, since the index shifted with the inserts.
			upgradelist.Remove(processed);
			
			if(upgrademenu.ItemCount > 0)
			{	
				// Prices are checked again against the reduced currency, both disabling and
				// re-enabling entries.
				for(int i = 0; i < upgradelist.Count; i++)
					if(upgradelist[i].MSRP > DataStore.GetPlayerCurrency())
						upgrademenu.DisableItem(i);
					else
						upgrademenu.EnableItem(i);
				
				upgrademenu.UpdateDescription();
			}
			
			info.SetText("$"+DataStore.GetPlayerCurrency()+'\n'+LocalizationHandler.GetPhrase("pmshare")+" "+DataStore.GetMarketShare().ToString("00.0")+"%", false);
			// The purchase may have left too little for one pizza, so the launch entry is checked
			// as in the constructor.
			if(DataStore.GetPlayerCurrency() < DataStore.GetPizzaPrintingPrice())
			{
				items[2].SetText(LocalizationHandler.GetPhrase("pjneeded", DataStore.GetPizzaPrintingPrice().ToString()));
				DisableItem(2);
			}
		}
		
		public void OpenData()
		{
			string[] stats = new string[2];
			
			// PLAYTIME counts 3840 per minute (230400 per hour). Example: 500000 gives 2 hours and
			// 500000/3840 = 130, %60 = 10, so "2:10".
			string ptime = TheGame.PLAYTIME/230400+":";
			ptime += (TheGame.PLAYTIME/3840%60).ToString("00");
			
			stats[0] = LocalizationHandler.GetPhrase("pdspacetime")+"\n"+
					   " "+DataStore.GetCurrentStardate()+" "+DataStore.GetCurrentStartime()+"\n";
			stats[0] += LocalizationHandler.GetPhrase("pdtime")+"\n"+
					    " "+ptime+"\n";
			stats[0] += LocalizationHandler.GetPhrase("pddeliveries")+"\n"+
						" "+DataStore.SuccessfulDeliveries+"/"+DataStore.TotalDeliveries+DialogHandler.PIZZA;
			
			stats[1] = LocalizationHandler.GetPhrase("pdmdeliveries")+"\n"+
					   " "+DataStore.BestMissionDeliveries+DialogHandler.PIZZA+"\n";
			stats[1] += LocalizationHandler.GetPhrase("pddistance")+"\n"+
					   " "+DataStore.BestMissionDistance+LocalizationHandler.GetPhrase("sm")+"\n";
			stats[1] += LocalizationHandler.GetPhrase("pdltime")+"\n"+
					   " "+DataStore.BestMissionLength/60%60+":";
			stats[1] += (DataStore.BestMissionLength%60).ToString("00");

			// The best-rate line appears only once a rate time above zero has been recorded.
			if(DataStore.BestRateTime > 0)
			{
				stats[1] += '\n'+LocalizationHandler.GetPhrase("pdbestrate")+'\n';
				stats[1] += " "+DataStore.BestRateDeliveries+DialogHandler.PIZZA+"/";
				stats[1] += DataStore.BestRateTime/60%60+":";
				stats[1] += (DataStore.BestRateTime%60).ToString("00");
			}
			
			DialogBox stat = new DialogBox(stats, new Point(PX, PY), new Point(PWIDTH, PHEIGHT));
			stat.ShowBackground = false;
			DialogHandler.OpenDialog(stat);
		}
		
		/// <summary>
		/// Returns non-pizza bay items to inventory, the same step OpenBaySelect runs first.
		/// bayitems itself is left as it is.
		/// </summary>
		public void ClearBayItems()
		{
			if(bayitems != null)
				for(int i = 0; i < bayitems.Length; i++)
					if(bayitems[i] != null && bayitems[i].Name != "Pizza")
						DataStore.AddItemToInventory(bayitems[i].Name, bayitems[i].Count);
		}
		
		public override void update(double time)
		{
			base.update(time);
		}	
		
		/// <summary>
		/// main and info are drawn after the base menu, so they appear over it.
		/// </summary>
		public override void draw(Rectangle viewport, SpriteBatch batch)
		{
			base.draw(viewport, batch);
			
			main.draw(viewport, batch);
			info.draw(viewport, batch);
		}
	}
}
