/*
 * Defines messages sent as JSON: a base type holding the request type t, and subclasses that add
 * payload fields and fix t in their constructors. ParseToJsonString serializes the whole object
 * with Unity's JsonUtility.
 */
using UnityEngine;

namespace UnetDefineData
{
    public class BaseUnetCommand
    {
        /// <summary>
        /// Public, so JsonUtility writes it; an enum is written as its integer value.
        /// </summary>
        public UnetRequestType t;

        public BaseUnetCommand()
        {
        }

        public BaseUnetCommand(UnetRequestType _t)
        {
            t = _t;
        }

        public virtual string ParseToJsonString()
        {
            // ToJson works on the runtime type, so public fields of a subclass, such as id, are
            // included. For example, new ChangeSupportSkillCommand(3) yields JSON holding t and id
            // 3.
            return JsonUtility.ToJson(this);
        }
    }

    #region unet data define

    public class ChangeSupportSkillCommand : BaseUnetCommand
    {
        public int id;

        /// <summary>
        /// The parameterless form still sets t, so an instance built empty and filled in later
        /// carries the right request type.
        /// </summary>
        public ChangeSupportSkillCommand() : base(UnetRequestType.CHANGE_SUPPORT_SKILL)
        {
        }

        public ChangeSupportSkillCommand(int _id) : base(UnetRequestType.CHANGE_SUPPORT_SKILL)
        {
            this.id = _id;
        }
    }

    #endregion

	public class UpdateSyncBotData : BaseUnetCommand {
		public System.Collections.Generic.List<int> i;
        public System.Collections.Generic.List<short> d;
        public System.Collections.Generic.List<uint> l;
        public System.Collections.Generic.List<double> x;
        public System.Collections.Generic.List<double> y;
        public System.Collections.Generic.List<double> z;
        public System.Collections.Generic.List<double> r;
        public System.Collections.Generic.List<double> u;
        public System.Collections.Generic.List<double> v;
        public System.Collections.Generic.List<double> a;
        public System.Collections.Generic.List<double> b;
        public System.Collections.Generic.List<double> c;

		public UpdateSyncBotData() : base(UnetRequestType.UPDATE_SYNC_BOT) {
		}

		/// <summary>
		/// The twelve list references are stored as given, not copied, so later changes to the
		/// caller's lists appear in the JSON.
		/// </summary>
		public UpdateSyncBotData(System.Collections.Generic.List<int> _i, System.Collections.Generic.List<short> _d, System.Collections.Generic.List<uint> _l, System.Collections.Generic.List<double> _x, System.Collections.Generic.List<double> _y, System.Collections.Generic.List<double> _z, System.Collections.Generic.List<double> _r, System.Collections.Generic.List<double> _u, System.Collections.Generic.List<double> _v, System.Collections.Generic.List<double> _a, System.Collections.Generic.List<double> _b, System.Collections.Generic.List<double> _c)
			: base(UnetRequestType.UPDATE_SYNC_BOT) {
            this.i = _i;
            this.d = _d;
			this.l = _l;
            this.x = _x;
            this.y = _y;
            this.z = _z;
            this.r = _r;
            this.u = _u;
            this.v = _v;
            this.a = _a;
            this.b = _b;
            this.c = _c;
		}
	}
}
