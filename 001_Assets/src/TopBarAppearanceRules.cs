/*
 * Describes how the top bar looks: whether the portrait is shown and whether its buttons are
 * enabled. The rules hold one appearance for the empty state, a default for popups, and
 * per-popup-type overrides keyed by Type.
 */
using System;
using System.Collections.Generic;



public class TopBarAppearance
{
    public bool PortraitShown;

    public bool ButtonsEnabled;
    
    public TopBarAppearance(bool portraitShown, bool buttonsEnabled)
    {
        PortraitShown = portraitShown;
        ButtonsEnabled = buttonsEnabled;
    }
}

public class TopBarAppearanceRules
{
    public TopBarAppearance EmptyAppearance;

    public TopBarAppearance DefaultPopUpAppearance;

    public Dictionary<Type, TopBarAppearance> SpecialPopUpRules;
    
    public TopBarAppearanceRules(TopBarAppearance defaultAppearance)
    {
        //default values
        EmptyAppearance = defaultAppearance;
        // The one-argument form stores a single TopBarAppearance instance in both fields, so
        // changing one field's flags changes the other's.
        DefaultPopUpAppearance = defaultAppearance;
        SpecialPopUpRules = new Dictionary<Type, TopBarAppearance>();
    }

    public TopBarAppearanceRules(TopBarAppearance emptyAppearance, TopBarAppearance defaultPopUpAppearance)
    {
        EmptyAppearance = emptyAppearance;
        DefaultPopUpAppearance = defaultPopUpAppearance;
        SpecialPopUpRules = new Dictionary<Type, TopBarAppearance>();
    }


}
