/*
 * Forwards player profile state to static methods of one Java class through Unity's Android
 * bridge. That state covers age, level, gender, payer profile, currency balances and named custom
 * values. Each method first passes its own MethodBase, taken from a fresh stack trace, to
 * Trialpay.EnterFunction for optional tracing, and then makes one static call. Enums cross the
 * bridge as ints. The two map-valued getters receive one delimited string, which
 * Trialpay.ParseStringForDict turns into a dictionary.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class AndroidState : IState
{
    /// <summary>
    /// Handle to the Java class named in the constructor. Every method here calls its static
    /// methods, so no Java instance is ever created.
    /// </summary>
    AndroidJavaClass state;

    public AndroidState()
    {
            state = new AndroidJavaClass("com.trialpay.android.unity.State");
    }

    public void SetAge(int age)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        state.CallStatic("staticSetAge", age);
    }

    public int GetAge()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        return state.CallStatic<int>("staticGetAge");
    }
        
    public void SetLevel(int level)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        state.CallStatic("staticSetLevel", level );
    }

    public int GetLevel()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        return state.CallStatic<int>("staticGetLevel");
    }

    public void SetGender(TPGender gender)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        state.CallStatic("staticSetGender", (int) gender);
    }

    public TPGender GetGender()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        // The int is cast back without a range check, so a value with no matching TPGender member
        // comes through as an unnamed enum value rather than an error.
        int enumIndex = state.CallStatic<int>("staticGetGender");

        return (TPGender) enumIndex;
    }

    public void SetPayerProfile(TPPayerProfile payerProfile)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        // Sends the enum's underlying int, so the Java side must use the same numbering as
        // TPPayerProfile.
        state.CallStatic("staticSetPayerProfile", (int) payerProfile);
    }

    public TPPayerProfile GetPayerProfile()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        int enumIndex = state.CallStatic<int>("staticGetPayerProfile");
        return (TPPayerProfile) enumIndex;
    }

    public void SetBalance(int amount, string currency)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        state.CallStatic("staticSetBalance", amount, currency );
    }
    
    public void SetCustomParamValue(string name, string value)
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        state.CallStatic("staticSetCustomParamValue", name, value );
    }

    public Dictionary<string, string> Balances()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        string balancesMessage = state.CallStatic<string>("staticBalances");
        // A null or empty reply yields an empty dictionary; otherwise the reply is read as
        // '|'-separated 'key:value' pairs.
        return Trialpay.ParseStringForDict( balancesMessage );
    }

    public Dictionary<string, string> CustomParams()
    {
        Trialpay.EnterFunction (new System.Diagnostics.StackTrace ().GetFrame (0).GetMethod ());
        string paramsMessage = state.CallStatic<string>("staticCustomParams");
        return Trialpay.ParseStringForDict( paramsMessage );
    }
}
