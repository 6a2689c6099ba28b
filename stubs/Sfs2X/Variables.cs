// Stand-in for the SmartFox 2X client library's room, user and buddy variables
// (Sfs2X.Entities.Variables): a name and a value of one of the variable types (null, bool, int, double,
// string, SFSObject, SFSArray); other value types are refused as the library refuses them.
using System;
using Sfs2X.Entities.Data;

namespace Sfs2X.Entities.Variables
{
    public enum VariableType { NULL = 0, BOOL = 1, INT = 2, DOUBLE = 3, STRING = 4, OBJECT = 5, ARRAY = 6 }

    public interface Variable
    {
        string Name { get; }
        VariableType Type { get; }
        object Value { get; }
        bool IsNull();
        bool GetBoolValue();
        int GetIntValue();
        double GetDoubleValue();
        string GetStringValue();
        ISFSObject GetSFSObjectValue();
        ISFSArray GetSFSArrayValue();
    }

    public interface UserVariable : Variable { }

    public interface RoomVariable : Variable
    {
        bool IsPrivate { get; set; }
        bool IsPersistent { get; set; }
    }

    public interface BuddyVariable : Variable { }

    public class BaseVariable : Variable
    {
        public BaseVariable(string name, object val)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("A variable needs a name");
            Name = name;
            Value = val;
            Type = TypeOf(val);
        }

        internal static VariableType TypeOf(object val)
        {
            if (val == null) return VariableType.NULL;
            if (val is bool) return VariableType.BOOL;
            if (val is int) return VariableType.INT;
            if (val is double) return VariableType.DOUBLE;
            if (val is string) return VariableType.STRING;
            if (val is ISFSObject) return VariableType.OBJECT;
            if (val is ISFSArray) return VariableType.ARRAY;
            throw new ArgumentException("Unsupported variable type: " + val.GetType().Name);
        }

        public string Name { get; private set; }
        public VariableType Type { get; private set; }
        public object Value { get; private set; }

        public bool IsNull() { return Type == VariableType.NULL; }
        public bool GetBoolValue() { return SFSValue.As<bool>(Value, Name); }
        public int GetIntValue() { return SFSValue.As<int>(Value, Name); }
        public double GetDoubleValue() { return SFSValue.As<double>(Value, Name); }
        public string GetStringValue() { return SFSValue.As<string>(Value, Name); }
        public ISFSObject GetSFSObjectValue() { return SFSValue.As<ISFSObject>(Value, Name); }
        public ISFSArray GetSFSArrayValue() { return SFSValue.As<ISFSArray>(Value, Name); }

        public override string ToString() { return "[Var: " + Name + ", type: " + Type + ", value: " + Value + "]"; }
    }

    public class SFSUserVariable : BaseVariable, UserVariable
    {
        public SFSUserVariable(string name, object val) : base(name, val) { }
    }

    public class SFSRoomVariable : BaseVariable, RoomVariable
    {
        public SFSRoomVariable(string name, object val) : base(name, val) { }

        public bool IsPrivate { get; set; }
        public bool IsPersistent { get; set; }
    }

    public class SFSBuddyVariable : BaseVariable, BuddyVariable
    {
        public SFSBuddyVariable(string name, object val) : base(name, val) { }
    }
}
