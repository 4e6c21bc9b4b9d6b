/*
 * Serves the game's display text from one static dictionary that maps short string ids to full
 * phrases. LoadBasicPhrases and LoadTutorialPhrases each fill this shared dictionary once for the
 * current TheGame.LANGUAGE, and each is guarded by its own flag. The basic loader also records
 * which input setup was active at that moment. Several phrases embed key or button names chosen at
 * load time, so GetPhrase compares that recorded setup with the live one and, when they differ,
 * empties the dictionary and runs the loaders again before looking up an id. The overloads that
 * take parameters then fill numbered %0, %1 placeholders in the text they looked up.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pizzarian.util
{
    //handles the text that will display at any given time in the game.
    class LocalizationHandler
    {
        //true if the basic phrases are already loaded for the current language
        private static bool phrasesloaded;

        //true if the tutorial phrases are already loaded for the current language
        private static bool tutorialloaded;

        //the controls the loaded phrases name (keyboard or gamepad, arrow keys or number pad)
        private static string controls;
        /// <summary>
        /// Builds a fingerprint of the three input settings. Each is a bool (all three are used as
        /// conditions below), so each prints as True or False, and the three are joined by spaces.
        /// For example, a gamepad on its default mapping without the number pad gives "True True
        /// False". Only string equality matters: GetPhrase compares this live value with the copy
        /// saved in controls to detect a change since the phrases were built.
        /// </summary>
        private static string Controls { get { return InputHandler.UsingGamepad + " " + InputHandler.UsingGamepadDefaults + " " + TheGame.USENUMPAD; } }

        //collection of phrases
        private static Dictionary<String, String> phrases = new Dictionary<String, String>();

        //Loads basic phrases, which will remain in memory
        public static void LoadBasicPhrases()
        {
            // Makes repeat calls do nothing. Without this guard every id would be added a second
            // time, and Dictionary.Add throws ArgumentException for a key that is already present.
            if (phrasesloaded)
                return;
            // Set before any entry is added. GetPhrase clears it again, along with the dictionary,
            // when it needs to rebuild.
            phrasesloaded = true;
            // Snapshot of the input settings that the key and button names below are built from.
            // Only this loader records it, so the refresh check in GetPhrase depends on the basic
            // phrases having been loaded.
            controls = Controls;
            // Only the English branch adds entries. For Spanish and any other language value, no
            // basic ids exist, and a later GetPhrase lookup of one throws KeyNotFoundException.
            switch (TheGame.LANGUAGE)
            {
                case Language.English:
                    phrases.Add("levelup", "Level Up!");
                    phrases.Add("choosebonus", "Choose Your Bonus");
                    // The placeholders are filled by GetPhrase(id, params). Passing "Io" and "42"
                    // gives "Distance to Io: 42 Space Miles".
                    phrases.Add("distanceto", "Distance to %0: %1 Space Miles");
                    phrases.Add("deliverpizzas", "%0: Deliver %1 Pizzas");
                    phrases.Add("totalearnings", "Total Earnings:");
                    phrases.Add("timetaken", "Time Taken:");
                    phrases.Add("pizzasdelivered", "Pizzas Delivered:");
                    phrases.Add("distancetraveled", "Distance Traveled:");
                    // This label and several others end in a space, so a value concatenated after
                    // them stays separated from the colon.
                    phrases.Add("fuelcosts", "Fuel Costs: ");
                    phrases.Add("liabilities", "Liabilities: ");
                    phrases.Add("repaircosts", "Repair Costs: ");
                    phrases.Add("missioncomplete", "MISSION COMPLETE");
                    phrases.Add("missionaborted", "MISSION ABORTED");
                    phrases.Add("vehicleinoperable", "VEHICLE INOPERABLE");
                    phrases.Add("nodata", "No Data");
                    phrases.Add("distance", "Distance: ");
                    phrases.Add("spacemiles", "space miles");
                    phrases.Add("paint", "Paint");
                    phrases.Add("engine", "Engine");
                    phrases.Add("shipmod", "Ship Mod");
                    phrases.Add("weapon", "Weapon");
                    phrases.Add("pizzarian", "Pizzarian");
                    phrases.Add("blackmart", "BlackMart");
                    phrases.Add("home", "Home");
                    phrases.Add("housing", "Housing");
                    phrases.Add("sm", "sm");
                    phrases.Add("io", "Io");
                    phrases.Add("europa", "Europa");
                    phrases.Add("ganymede", "Ganymede");
                    phrases.Add("calisto", "Callisto");
                    phrases.Add("iodesc", "The innermost moon of Jupiter, as well as the densest.");
                    phrases.Add("europadesc", "The second moon of Jupiter, and also Jupiter's smallest.");
                    phrases.Add("ganymededesc", "The largest moon not only of Jupiter, but the entire solar system.");
                    phrases.Add("calistodesc", "The outermost moon of Jupiter, which is the second largest but least dense.");
                    phrases.Add("foldererror", "Folder %0 does not exist. If this error persists, you may need to reinstall the game.");
                    phrases.Add("dataerror", "There was an error loading the level file. If this error persists, you may need to reinstall the game.");
                    phrases.Add("resolutionerror", "There was an error displaying the screen at your chosen resolution. The screen has been resized to a level that your computer can handle.");
                    phrases.Add("lostgamepad", "Gamepad connection lost.");
                    phrases.Add("sharked", "Sharked %0 times!");
                    phrases.Add("carrowkeysdesc", "Use the arrow keys to control motion, with Z to launch items, X to shoot, and Shift to change items.");
                    phrases.Add("cnumpaddesc", "Use the 8, 4, 5, 6 keys on the number pad to control motion, with S to launch items, D to shoot, and A and F for changing items. Good if you have trouble launching pizzas while moving backwards.");
                    phrases.Add("ccanceldesc", "Continue using current control scheme.");
                    phrases.Add("setgpbuttons", "Set Gamepad Buttons");
                    phrases.Add("setgpdefaults", "Gamepad Defaults");
                    phrases.Add("gpbuttonsdesc", "Individually select the mapping for each button on the gamepad.");
                    phrases.Add("gpdefaultsdesc", "Reset the gamepad mapping to the default buttons.");
                    phrases.Add("paused", "PAUSED");
                    phrases.Add("yes", "Yes");
                    phrases.Add("no", "No");
                    phrases.Add("ok", "OK");
                    phrases.Add("cancel", "Cancel");
                    phrases.Add("exit", "Exit");
                    phrases.Add("playdemo", "Play Demo");
                    phrases.Add("continue", "Continue");
                    phrases.Add("newgame", "New Game");
                    phrases.Add("options", "Options");
                    phrases.Add("quit", "Quit Game");
                    phrases.Add("fun1", "Mindless Fun");
                    phrases.Add("fun2", "Moderate Fun");
                    phrases.Add("fun3", "Challenging Fun");
                    phrases.Add("mreturn", "Return to Mission");
                    phrases.Add("mquit", "Quit Mission");
                    phrases.Add("tuton", "Tutorial On");
                    phrases.Add("tutoff", "Tutorial Off");
                    phrases.Add("volume", "Volume");
                    phrases.Add("colors", "Colors");
                    phrases.Add("resolution", "Resolution");
                    phrases.Add("controls", "Controls");
                    phrases.Add("credits", "Credits");
                    phrases.Add("original", "Original");
                    phrases.Add("coolranch", "Cool Ranch");
                    phrases.Add("virtual", "Virtual");
                    phrases.Add("pocket", "Pocket");
                    phrases.Add("pumpkinspice", "Pumpkin Spice");
                    phrases.Add("fson", "Fullscreen On");
                    phrases.Add("fsoff", "Fullscreen Off");
                    phrases.Add("arrowkeys", "Arrow Keys");
                    phrases.Add("numpad", "Number Pad");
                    phrases.Add("concept", "Concept");
                    phrases.Add("programming", "Programming");
                    phrases.Add("art", "Art");
                    phrases.Add("music", "Music");
                    phrases.Add("sthanks", "Special Thanks");
                    phrases.Add("psdata", "Shop Data");
                    phrases.Add("pupgrade", "Upgrade");
                    phrases.Add("plaunch", "Launch!");
                    phrases.Add("pmshare", "Market Share");
                    // Only the two characters "%0" are replaced, so the dollar sign stays. Passing
                    // "500" gives "$500 Needed".
                    phrases.Add("pjneeded", "$%0 Needed");
                    phrases.Add("pjrequired", "$%0 Required");
                    phrases.Add("pdemoover", "Demo Over!");
                    // Begins with the DialogHandler.PIZZA value instead of literal text. Like
                    // every DialogHandler value here, it is read when this loader runs, not when
                    // the phrase is fetched.
                    phrases.Add("pptoprint", DialogHandler.PIZZA + " to Print");
                    phrases.Add("pdeliveriestoaccept", "Select the number of deliveries to accept on %0.");
                    phrases.Add("ppizzastoprint", "Enter the number of pizzas to print.");
                    phrases.Add("patleastone", "You must deliver at least one pizza.");
                    phrases.Add("pnoitem", "No item in this slot.");
                    phrases.Add("pfinalize", "Finalize item assignment and proceed with deliveries.");
                    phrases.Add("pkeepempty", "Keep this slot empty.");
                    phrases.Add("pacceptsetup", "Accept this setup and begin deliveries?");
                    phrases.Add("pupgradeconfirm", "Upgrade your shop with %0 for $%1?");
                    phrases.Add("ptotaldistance", "Total Distance: ");
                    phrases.Add("pdspacetime", "Space Time: ");
                    phrases.Add("pdtime", "Time Logged: ");
                    phrases.Add("pddeliveries", "Deliveries: ");
                    phrases.Add("pdmdeliveries", "Most Deliveries: ");
                    phrases.Add("pddistance", "Longest Distance: ");
                    phrases.Add("pdltime", "Longest Time: ");
                    phrases.Add("pdbestrate", "Best Delivery Rate");
                    phrases.Add("sbuy", "Buy");
                    phrases.Add("ssell", "Sell");
                    phrases.Add("smodify", "Modify");
                    phrases.Add("svehicles", "Vehicles");
                    phrases.Add("soptions", "Options");
                    phrases.Add("sitems", "Items");
                    phrases.Add("sbuyconfirm", "Would you like to buy %0 for %1?");
                    phrases.Add("ssellconfirm", "Would you like to sell %0 for %1?");
                    phrases.Add("sofor", "For: ");
                    phrases.Add("snooptions", "There are currently no options on sale for this vehicle.");
                    phrases.Add("snoweapons", "Weapons cannot be equipped on this vehicle.");
                    phrases.Add("snomodify", "You do not currently have any spare %0 options for this vehicle.");
                    phrases.Add("sunequip", "Unequip the current %0.");
                    phrases.Add("hsave", "Save");
                    phrases.Add("hload", "Load");
                    phrases.Add("hreturn", "Quit to Title");
                    phrases.Add("hexit", "Exit to Map");
                    phrases.Add("returnconfirm", "Are you sure you want to quit and return to the title menu?");
                    phrases.Add("quitconfirm", "Are you sure you want to completely exit the game?");
                    phrases.Add("shopowner01", "The future is radical, dude!");
                    phrases.Add("shopowner02", "Don't tell anyone this, but I recently downloaded this sweet ride...");
                    phrases.Add("shopowner03", "Can you believe it's 2010 already? I'm starting to get old...");
                    // The key name is picked when the phrase is built. A gamepad on its default
                    // mapping gets BBUTTON; otherwise USENUMPAD selects DKEY, and the arrow-key
                    // scheme gets XKEY. A gamepad with a custom mapping therefore falls through to
                    // the keyboard names. These are the same three settings Controls joins, which
                    // is why GetPhrase rebuilds the dictionary when they change. This matches the
                    // cnumpaddesc and carrowkeysdesc texts (D or X to shoot).
                    phrases.Add("shopowner04", "In ships that have weapons, press the " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.BBUTTON : TheGame.USENUMPAD ? DialogHandler.DKEY : DialogHandler.XKEY) + " button on your dashboard to shoot things.");
                    // The same three-way choice, for launching: ABUTTON for a default-mapped
                    // gamepad, SKEY with the number pad, ZKEY otherwise, matching the S and Z keys
                    // in the control descriptions.
                    phrases.Add("shopowner05", "Most ships have space for cargo. To open the cargo bay and launch the contents, press the " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.ABUTTON : TheGame.USENUMPAD ? DialogHandler.SKEY : DialogHandler.ZKEY) + " button.");
                    phrases.Add("shopowner06", "You know, I'm originally from Titan, but my husband's got family on Ganymede so we found a place out here.");
                    phrases.Add("shopowner07", "Sometimes, I dream about being a computer.");
                    phrases.Add("shopowner08", "Technology, man.");
                    phrases.Add("shopowner09", "I read that, before shielding came around, people had to risk horrifying radiation to travel space. I'm glad I live in the future!");
                    phrases.Add("shopowner10", "Doing drugs isn't cool.");
                    phrases.Add("shopowner11", "If someone dies while flying through space, I mean... They're not even using their ship anymore, right?");
                    phrases.Add("shopowner12", "Littering is a huge problem. When you're traveling in space, those shiny things flying behind you aren't stars. They're garbage.");
                    phrases.Add("shopowner13", "Drivers out there are awful. You see them getting into wrecks all the time. People need to stop texting and driving.");
                    phrases.Add("shopowner14", "I've heard about the research and all that, but I still don't believe there are aliens out there.");
                    phrases.Add("shopowner15", "People often don't realize that vehicle weight increases fuel costs. Something to keep in mind if you're looking for a challenge.");
                    phrases.Add("computer01", "I like being a computer, but sometimes I run simulations of being different kinds of animals.");
                    // The pieces are joined with "\n" line breaks, so the two in a row leave an
                    // empty line before the follow-up text. The symbol comes from a DialogHandler
                    // value inserted at load time.
                    phrases.Add("computer02", "010010001101001" + "\n" + "\n" + "... Get it?! " + DialogHandler.SYMBOLSMILE + "\n" + "It was a joke.");
                    phrases.Add("computer03", "Calculating orbital mechanics to plan these delivery routes sure wears me out! " + DialogHandler.SYMBOLSMILE2);
                    phrases.Add("computer04", "I was chatting with the pizza printer while you were away. We have a lot in common! " + DialogHandler.SYMBOLDIAMOND);
                    phrases.Add("computer05", "I miss you when you're out on delivery. " + DialogHandler.SYMBOLHEART);
                    phrases.Add("computer06", "Oh, sorry, I went into sleep mode.");
                    phrases.Add("computer07", "My last owner never spent much time with me. I'm glad I get to help you out! " + DialogHandler.SYMBOLHEART);
                    phrases.Add("computer08", "If you upgraded my parts one by one, at what point would I be a different computer? Would I still be myself? " + DialogHandler.SYMBOLSMILE2);
                    phrases.Add("computer09", "Don't forget! The cooler you are, the more money you'll make and the more likely customers will come back! I ran the statistics myself.");
                    phrases.Add("computer10", "I get so excited when you buy new upgrades! The last owner never bought anything cool.");
                    phrases.Add("computer11", "I can describe the taste of a pizza. I can tell you the chemicals and compounds involved. But, I can never truly know what it's like.");
                    phrases.Add("computer12", "Texting and driving is really dangerous! I read the statistics while you're out on delivery and it makes me worry about you.");
                    phrases.Add("computer13", "I was reading about the discovery on Eris. Is such a thing even possible?");
                    phrases.Add("computer14", "I know you want to increase your market share so that more people order pizza, but be careful! You're more likely to attract the competition, too.");
                    phrases.Add("gameover01", "It would appear that you are in a bit of a...predicament, shall we say.");
                    phrases.Add("gameover02", "Lacking even the funds to print a single pizza. Unsurprising, to say the least.");
                    phrases.Add("gameover03", "A lawyer will be over shortly to help you sign franchising paperwork.");
                    phrases.Add("gameover04", "Within the hour, Pizzarian will be just another part of the Big Pizza empire!");
                    phrases.Add("gameover05", "Ha ha ha ha...");
                    phrases.Add("bigpizza01", "I have just received word that you defeated my flagship. It seems that we have underestimated you.");
                    phrases.Add("bigpizza02", "Big Pizza will leave the Jovian sector and you will be free to deliver your pizzas unimpeded.");
                    phrases.Add("bigpizza03", "...for now...");
                    phrases.Add("bigpizza04", "That is all.");
                    // The suggesttutorial, police, gameover and similar numbered ids are separate
                    // entries. Nothing in this class links them in sequence, so each one must be
                    // fetched by its own id.
                    phrases.Add("suggesttutorial01", "Hey! It looks like you got through that last mission without cutting anyone off, circling any houses, or using any items.");
                    phrases.Add("suggesttutorial02", "You're missing out on all the fun of the game! Maybe you should try out the tutorial.");
                    phrases.Add("suggesttutorial03", "Would you like to start the tutorial now?");
                    phrases.Add("suggesttutorial04", "There's no shame in using the tutorial if you're not sure how to play the game. You can always start a new game if you want to try it.");
                    phrases.Add("suggesttutorial05", "Just don't forget: Cutting people off and circling houses makes a huge difference in how much money you make!");
                    phrases.Add("policewrecked", "I was going to write you a ticket for reckless driving, but seeing as you wrecked your ship trying to escape, I'll just let you off with a warning. Don't text and drive.");
                    phrases.Add("policepulledover", "Do you have any idea how fast you were going? I counted you cutting off people %0 times! I'm writing you a $%1 ticket for reckless driving.");
                    phrases.Add("police01", "There's no reason for you to be driving like that.");
                    phrases.Add("police02", "I bet you thought you were gaining cool points or something.");
                    phrases.Add("police03", "Have a nice day!");
                    phrases.Add("police04", "It would be double that if you were space texting.");
                    phrases.Add("police05", "Everyone has the right to feel safe on the road. I'm here to protect that.");
                    phrases.Add("police06", "You're a danger to yourself and other drivers when you act that way.");
                    phrases.Add("yesofficer", "Yes, officer...");
                    phrases.Add("closecall", "Close Call");
                    // In "%0%" only "%0" is matched, so the trailing percent sign survives.
                    // Passing "25" gives "Gives a 25% chance of dodging a collision."
                    phrases.Add("closecalldesc", "Gives a %0% chance of dodging a collision.");
                    phrases.Add("closecalldesc5", "Gives a %0% chance of dodging a collision, and lets you sneak closer to other vehicles without getting hit.");
                    phrases.Add("tothelimit", "To The Limit");
                    phrases.Add("tothelimitdesc", "Push your ship to the MAX! Fly %0% faster.");
                    phrases.Add("tothelimitdesc5", "Push your ship to the MAX! Fly %0% faster, and continue flying even when your vehicle is practically inoperable.");
                    phrases.Add("sickmoves", "Sick Moves");
                    phrases.Add("sickmovesdesc", "Everything you do is awesome! Gain %0% more coolness when performing sick moves.");
                    phrases.Add("sickmovesdesc5", "Everything you do is awesome! Gain %0% more coolness when performing sick moves, and max out your coolness earlier.");
                    phrases.Add("phonemessage", "!!! Incoming Phone Message !!!");
                    phrases.Add("competitorapproaching", "!!! COMPETITOR APPROACHING !!!");
                    phrases.Add("policeapproaching", "!!! POLICE APPROACHING !!!");
                    break;
                // Adds nothing, so basic ids are absent when this language is selected.
                case Language.Spanish:
                    break;
                // Any other language value also adds nothing.
                default:
                    break;
            }
        }
        //Loads the tutorial phrases, which remain in memory
        public static void LoadTutorialPhrases()
        {
            // The same once-only guard as the basic loader. Its keys go into the same dictionary
            // as the basic phrases, so every tutorial id must differ from every basic id or Add
            // throws ArgumentException.
            if (tutorialloaded)
                return;
            // Unlike LoadBasicPhrases, this does not update the controls snapshot. A rebuild in
            // GetPhrase is therefore only detected after the basic phrases have been loaded.
            tutorialloaded = true;
            // Only the English branch below adds tutorial entries; the Spanish and default
            // branches add none.
            switch (TheGame.LANGUAGE)
            {
                case Language.English:
                    phrases.Add("tutwrong1", "Please?");
                    phrases.Add("tutwrong2", "I'll repeat for you: ");
                    phrases.Add("tutwrong3", "... Come on, now, you're doing this on purpose.");
                    phrases.Add("tutwrong4", "Look, I was trying to teach you something. If you want to act like an idiot, I'm not going to sit here for it.");
                    phrases.Add("tutangry1", "Hey! Tutorial here. You didn't forget about me, did you?");
                    phrases.Add("tutangry2", "You thought you could ignore the tutorial, did you? Try ignoring this.");
                    phrases.Add("tutangry3", "\"Oh, look at me, I'm a human. I don't need a tutorial, even though I asked for one.\"");
                    phrases.Add("tutangry4", "You thought the tutorial was a game. I'll show you what kind of game I can be!");
                    phrases.Add("tutangry5", "Did you forget about the tutorial? The tutorial hasn't forgotten about you.");
                    phrases.Add("tutangry6", "\"I think I'll just play the game and ask for the tutorial and then ignore what it says instead of turning it off.\"");
                    phrases.Add("tutangry7", "It looks like you're writing a letter. Would you like help? Oh, wait, I already know the answer to that.");
                    phrases.Add("tutangry8", "Hey, you're not busy, are you? Do you want to try the tutorial now? I mean, I know you were busy before. Maybe now's better.");
                    phrases.Add("tutangry9", "\"You know what would be fun? Being a jerk to the tutorial. The tutorial isn't a corporeal being and obviously doesn't have things to do.\"");
                    // tutangry10 and tutt0 hold identical text under different keys. Both embed
                    // the advance button, chosen the same way as in shopowner04: B button, D key
                    // or X key.
                    phrases.Add("tutangry10", "Welcome to Pizzarian! This tutorial will teach you the basics of the game. Press " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.BBUTTON : TheGame.USENUMPAD ? DialogHandler.DKEY : DialogHandler.XKEY) + " to move the tutorial ahead.");
                    phrases.Add("tutt0", "Welcome to Pizzarian! This tutorial will teach you the basics of the game. Press " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.BBUTTON : TheGame.USENUMPAD ? DialogHandler.DKEY : DialogHandler.XKEY) + " to move the tutorial ahead.");
                    phrases.Add("tutt02", "It's the future, in the Space Year 2010. Your recently deceased aunt left you a pizza delivery business as your inheritance.");
                    phrases.Add("tutt03", "Competing against Big Pizza is hard work, but now it's your job to be the best space pizza delivery business in space!");
                    // Here the choice has only two outcomes: the START button for a default-mapped
                    // gamepad, otherwise the Enter key, whether or not the number pad is in use.
                    phrases.Add("tutt04", "We're currently here on the Space Map. Using the arrow keys and " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.STARTBUTTON : DialogHandler.ENTERKEY) + ", let's stop by your home!");
                    phrases.Add("tutt05", "Here we are at your home. In space. It's where you live! In space!");
                    phrases.Add("tutt06", "You can also manage your options here. I mean, yeah, this is a game. Sorry to ruin that for you.");
                    phrases.Add("tutt07", "You can change the colors of the game! That's cool, right?");
                    phrases.Add("tutt08", "Same thing with the volume. If you hate the music, you can just set the volume to 0.");
                    phrases.Add("tutt09", "Another important change is the controls. If the arrow keys give you trouble, you can try the number pad.");
                    phrases.Add("tutt10", "Finally, you can save and load your game here. Yeah, you're not expected to play the game straight in one sitting.");
                    phrases.Add("tutt11", "That's it here. Let's head back to the Space Map and then go over to BlackMart, your favorite ship shop.");
                    phrases.Add("tutt12", "Now, this is a legitimate business operation if I've ever seen one! Check out all the ships for sale! No, seriously, go look.");
                    phrases.Add("tutt13", "Different ships are faster or cooler than others, and they have different options available. Go check out the options now!");
                    // tutt14d, tutt14 and tutt142 are alternative texts for the same step, stored
                    // under separate keys. Which one is shown depends only on the id the caller
                    // asks for.
                    phrases.Add("tutt14d", "There are different options for paint, engine, sweet mods, and weapons. Your ship is pretty cool already, so maybe go check out the Items and pick up a Sparkler or two.");
                    phrases.Add("tutt14", "There are different options for paint, engine, sweet mods, and weapons. You should buy those sweet pipes!");
                    phrases.Add("tutt142", "There are different options for paint, engine, sweet mods, and weapons. To equip any options you buy, head over to Modify and select the appropriate slot for the option.");
                    phrases.Add("tutt15", "To equip the pipes, head over to Modify and select the Ship Mod slot.");
                    phrases.Add("tutt16", "Nice! That's pretty cool. Speaking of cool, you should go back to Items and buy a Sparkler or two!");
                    phrases.Add("tutt162", "I guess that's cool. Speaking of cool, you should go back to Items and buy a Sparkler or two!");
                    phrases.Add("tutt17", "Ok! I think we're good here. Let's go back to the Space Map and finally head to your pizza shop, Pizzarian.");
                    phrases.Add("tutt172", "This is your shop! It has a pizza printer and a friendly computer to help you out.");
                    phrases.Add("tutt173", "At the bottom, you see your current funds and your market share. The higher your market share, the more people will buy from you!");
                    phrases.Add("tutt174", "Your market share increases whenever you make a delivery. If you're really cool, it goes up more.");
                    phrases.Add("tutt18", "There are a few things you can do here at the shop. Maybe check out some statistics. You should definitely look at the upgrades, though.");
                    phrases.Add("tutt19", "These will help you make more money! When you're done checking these out, you should launch a mission next.");
                    phrases.Add("tutt20", "Ok! With your vehicle selected, you can choose how many pizza requests to accept per moon. When you're ready, press " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.STARTBUTTON : DialogHandler.ENTERKEY) + ".");
                    phrases.Add("tutt21", "Now, you choose how many pizzas to print. You can print a few extra in case you miss a delivery!");
                    phrases.Add("tutt22", "Here, you can select items to take with you. Pick a slot and put the Sparklers in your item bay.");
                    phrases.Add("tutt23", "Ok! Now select the check mark to start the mission! How exciting!!!");
                    // Unlike the button phrases, this text names the arrow keys literally. It is
                    // the same whatever control scheme is active when the loader runs.
                    phrases.Add("tutm01", "Here we are... IN SPACE. Use the arrow keys to steer.");
                    phrases.Add("tutm02", "On the right is your current item and your vehicle durability.");
                    phrases.Add("tutm03", "On the left is your delivery count, mission time, and distance to your destination.");
                    phrases.Add("tutm032", "Down at the bottom is your coolness bar.");
                    phrases.Add("tutm04", "Don't forget, you're out on delivery! Make sure to cut people off and pass as close as you can to them.");
                    phrases.Add("tutm05", "You'll see sparks fly off if you pass close enough. That's pretty cool!");
                    phrases.Add("tutm06", "The cooler you are, the more money you'll make!");
                    phrases.Add("tutd01", "It's pizza time!");
                    phrases.Add("tutd02", "When you see a delivery point come by, press " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.ABUTTON : TheGame.USENUMPAD ? DialogHandler.SKEY : DialogHandler.ZKEY) + " to launch the pizza at them!");
                    phrases.Add("tutd03", "That's it! It's cooler if you launch the pizza while moving around.");
                    phrases.Add("tutd04d", "It's REALLY cool if you circle the whole house! Do it! It'll be awesome!");
                    phrases.Add("tutd04", "It's REALLY cool if you circle the whole house! You might be too slow now, though...");
                    phrases.Add("tutd05", "The number that pops up is how much they paid for the pizza, tip included. Keep it up!");
                    phrases.Add("tutM01", "Now on to the next moon!");
                    phrases.Add("tutM02", "For extra coolness, cut off all four corners of the same ship...!");
                    phrases.Add("tutM03", "Awesome! Keep it up!!!");
                    phrases.Add("tutD01", "Let's pizza!");
                    phrases.Add("tutD04", "This time, you should use a Sparkler!");
                    // The switch-item name follows the same pattern: RBUTTON for a default-mapped
                    // gamepad, FKEY with the number pad, SHIFTKEY otherwise.
                    phrases.Add("tutD05", "Press " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.RBUTTON : TheGame.USENUMPAD ? DialogHandler.FKEY : DialogHandler.SHIFTKEY) + " to switch items.");
                    phrases.Add("tutD06", "Now, hit " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.ABUTTON : TheGame.USENUMPAD ? DialogHandler.SKEY : DialogHandler.ZKEY) + " to launch the fireworks!");
                    phrases.Add("tutD07", "Wow, your coolness bar went way up! You'll make a lot more money this way.");
                    phrases.Add("tute01", "Those are the basics of the game. If that wasn't enough, maybe mash some buttons or look up a walkthrough. I don't know.");
                    phrases.Add("tute02", "Hopefully, you'll be able to survive. I'm out for now. Good luck!");
                    phrases.Add("tutb01", "Yikes! Looks like you didn't do so well. Don't worry, just go try again!");
                    phrases.Add("tutf01", "Let's pizza!");
                    phrases.Add("tutf02", "It looks like you forgot the Sparkler, though.");
                    // Two independent three-way choices in one phrase: first the switch key
                    // (RBUTTON, FKEY or SHIFTKEY), then the launch key (ABUTTON, SKEY or ZKEY).
                    // Both are evaluated once, when this loader runs.
                    phrases.Add("tutf03", "If you had it, you'd press " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.RBUTTON : TheGame.USENUMPAD ? DialogHandler.FKEY : DialogHandler.SHIFTKEY) + " to switch to it, then " + (InputHandler.UsingGamepad && InputHandler.UsingGamepadDefaults ? DialogHandler.ABUTTON : TheGame.USENUMPAD ? DialogHandler.SKEY : DialogHandler.ZKEY) + " to use it.");
                    phrases.Add("tutf04", "Oh, well!");
                    phrases.Add("tutw01", "Is this really how this is going to go? You asked for the tutorial, and you're already not listening.");
                    phrases.Add("tutw02", "You can either go back and follow the tutorial, or you can restart with the tutorial off.");
                    phrases.Add("tutw03", "Or, you can continue being a doofus. That seemed to be your favorite option from the start.");
                    break;
                // Adds nothing, so tutorial ids are absent when this language is selected.
                case Language.Spanish:
                    break;
                default:
                    break;
            }
        }

        //Return the full-length phrase with the respective id
        public static string GetPhrase(string id)
        {
            //phrases naming keys or buttons are loaded again when the controls have changed
            if (phrasesloaded && controls != Controls)
            {
                // Remembers whether the tutorial phrases were loaded before the flags are reset
                // two lines down; that reset would otherwise lose the information.
                bool tutorial = tutorialloaded;
                // Emptying the dictionary first lets the loaders call Add again without an
                // ArgumentException for existing keys. It also drops the stale phrases that named
                // the old keys.
                phrases.Clear();
                // Both flags must be false, or each loader's guard returns at once and nothing is
                // rebuilt.
                phrasesloaded = tutorialloaded = false;
                // Rebuilding also stores the current Controls value in controls, so the next
                // lookup with unchanged settings skips this block.
                LoadBasicPhrases();
                // Tutorial phrases come back only if they were loaded before. A control change
                // never loads them for a game that had not asked for them.
                if (tutorial)
                    LoadTutorialPhrases();
            }
            // Uses the Dictionary indexer, so an id no loader added throws KeyNotFoundException
            // instead of returning null. That includes a misspelled id, a tutorial id requested
            // before LoadTutorialPhrases, or a language whose branch adds nothing. The default
            // string comparer is case-sensitive, so "tutM01" and "tutm01" are different entries.
            return phrases[id];
        }

        //Return the full-length phrase with the respective id, replacing the parameters
        public static string GetPhrase(string id, string parameter)
        {
            // Wraps the single value in an array and forwards it to the params overload, so "%0"
            // is the only placeholder filled. A call with exactly one string after the id binds
            // here, because C# prefers this exact match over the params overload in expanded form.
            return GetPhrase(id, new String[] { parameter });
        }

        //Return the full-length phrase with the respective id, replacing the parameters
        public static string GetPhrase(string id, params string[] parameters)
        {
            // Goes through the one-argument GetPhrase, so the control-change check and rebuild
            // happen before substitution. A missing id throws before any replacing starts.
            string result = GetPhrase(id);
            // The index ix builds each placeholder: parameters[0] replaces "%0", parameters[1]
            // replaces "%1", and so on. Placeholders without a matching parameter stay in the text
            // as written, and extra parameters are ignored. With no parameters, the phrase comes
            // back unchanged.
            for (int ix = 0; ix < parameters.Length; ix++)
            {
                // String.Replace returns a new string and replaces every occurrence, so a
                // placeholder that appears twice is filled twice. A null parameter removes its
                // placeholder, because Replace treats a null new value as empty. Example with
                // "pupgradeconfirm" and ("Turbo", "300"): after ix 0 the text is "Upgrade your
                // shop with Turbo for $%1?", and after ix 1 it is "Upgrade your shop with Turbo
                // for $300?".
                result = result.Replace("%" + ix, parameters[ix]);
            }
            // Returns the text after all replacements. The stored phrase in the dictionary is
            // never modified, so the same id can be filled with different values on each call.
            return result;
        }
    }
}
