/*
 * Contract for a row reader modelled on ADO.NET's data reader. Typed getters address a column
 * either by ordinal or by name, and some return project types such as Identifier, CustomList,
 * CustomTable and Unknown. Read moves to the next row and NextResult to the next result set. A
 * named parameter set is kept alongside through the Param_ methods.
 */
using System;
using System.Collections.Generic;
using Drarorel.Collections;

namespace Drarorel.Data
{
    public interface IDataReader
    {
        int FieldCount { get; }

        bool RequireRead { get; }

        object this[int index] { get; }

        object this[string name] { get; }

        bool HasRows { get; }

        bool ContainsName(string name);

        void Dispose();

        /// <summary>
        /// Almost every getter below comes as a pair: one takes an ordinal and the other a column
        /// name.
        /// </summary>
        bool GetBoolean(int i);

        bool GetBoolean(string name);

        byte GetByte(int i);

        byte GetByte(string name);

        long GetBytes(int i, byte[] buffer, int length);

        /// <summary>
        /// The arguments follow the ADO.NET GetBytes order: the offset in the source data, the
        /// target buffer, the offset in the target, and then the length.
        /// </summary>
        long GetBytes(int i, long dataOffset, byte[] buffer, int bufferOffset, int length);

        byte[] GetBytes(string name);

        long GetBytes(string name, byte[] buffer, int length);

        long GetBytes(string name, long dataOffset, byte[] buffer, int bufferOffset, int length);

        char GetChar(int i);

        char GetChar(string name);

        string GetDataTypeName(int i);

        string GetDataTypeName(string name);

        DateTime GetDateTime(int i);

        DateTime GetDateTime(string name);

        decimal GetDecimal(int i);

        decimal GetDecimal(string name);

        double GetDouble(int i);

        double GetDouble(string name);

        TEnum GetEnum<TEnum>(int i);

        TEnum GetEnum<TEnum>(string name);

        Type GetFieldType(int i);

        Type GetFieldType(string name);

        Guid GetGuid(int i);

        Guid GetGuid(string name);

        Identifier GetIdentifier(int i);

        Identifier GetIdentifier(string name);

        short GetInt16(int i);

        short GetInt16(string name);

        int GetInt32(int i);

        int GetInt32(string name);

        long GetInt64(int i);

        long GetInt64(string name);

        CustomList GetList(int i);

        CustomList GetList(string name);

        string GetName(int i);

        int GetOrdinal(string name);

        float GetSingle(int i);

        float GetSingle(string name);

        string GetString(int i, bool intern = false);

        string GetString(string name, bool intern = false);

        CustomTable GetTable(int i);

        CustomTable GetTable(string name);

        Unknown GetUnknown(int i);

        Unknown GetUnknown(string name);

        object GetValue(int i);

        object GetValue(string name);

        /// <summary>
        /// The constraint requires an IDataReadable with a public parameterless constructor, so the
        /// result type can be created and then filled through its own Read.
        /// </summary>
        TDataReadable GetValue<TDataReadable>() where TDataReadable : IDataReadable, new();

        bool IsDBNull(int i);

        bool IsDBNull(string name);

        bool NextResult();

        void Param_Add(IDictionary<string, object> table);

        void Param_Add(string name, object value);

        void Param_Clear();

        bool Param_Contains(string name);

        T Param_GetValue<T>(string name);

        bool Param_Remove(string name);

        bool Read();
    }
}
