/*
 * Runs small operations that each pair an op code with two Value operands. OpCode.Init fills a
 * static table of 16 delegates, and OpCode.Call sends any code below 16 through that table. Higher
 * codes act on the agent GameObject instead, by sending a message or driving its PetCtrl. OpList
 * runs its Operations in order and combines their results, and it saves and loads them as
 * "operation" elements with "valA" and "valB" children. Loading binds each operand to an STree
 * through Value.Setup, and Init must have run before any Call, which STree's constructor arranges.
 */
using System;
using System.Xml;
using System.Collections;

using UnityEngine;

namespace SmartTree
{	
	/// <summary>
	/// Shared signature of every table entry; Call always passes the first operand's valType as the
	/// type argument.
	/// </summary>
	public delegate bool OpFunc(ValData v1, ValData v2, ValType type);
	
	public class OpCode
	{
		/// <summary>
		/// Static, so the table is built once and shared by every tree in the process.
		/// </summary>
		public static bool inited = false;
		
		/// <summary>
		/// Indexed by (int)OpType; Init only sets the codes it lists, and Call only reads indices
		/// below 16.
		/// </summary>
		public static OpFunc[] opfs;
		
		/// <summary>
		/// Table entry for Noop: always reports success and never touches the operands.
		/// </summary>
		public static bool Noop(ValData v1, ValData v2, ValType type)
		{
			return true;
		}
		
		public static void Init()
		{
			if (inited == true)
				return;
			
			// The size 16 matches the cutoff in Call, so any OpType whose integer value is 16 or
			// more is never stored here.
			opfs = new OpFunc[16];
			
			opfs[(int)OpType.Noop] 		= new OpFunc(Noop);
			opfs[(int)OpType.Equal] 		= new OpFunc(Compare.Equal);
			opfs[(int)OpType.NotEqual] 	= new OpFunc(Compare.NotEqual);
			opfs[(int)OpType.Less] 		= new OpFunc(Compare.Less);
			opfs[(int)OpType.Greater] 	= new OpFunc(Compare.Greater);
			opfs[(int)OpType.LessEqual] 	= new OpFunc(Compare.LessEqual);
			opfs[(int)OpType.GreaterEqual]= new OpFunc(Compare.GreaterEqual);
			opfs[(int)OpType.Set] 		= new OpFunc(Calculation.Set);
			opfs[(int)OpType.AddSet] 		= new OpFunc(Calculation.AddSet);
			opfs[(int)OpType.SubSet] 		= new OpFunc(Calculation.SubSet);
			opfs[(int)OpType.MulSet] 		= new OpFunc(Calculation.MulSet);
			opfs[(int)OpType.DecSet] 		= new OpFunc(Calculation.DecSet);
			opfs[(int)OpType.ExpSet] 		= new OpFunc(Calculation.ExpSet);
			opfs[(int)OpType.NegaSet] 	= new OpFunc(Calculation.NegaSet);
			opfs[(int)OpType.AbsSet] 		= new OpFunc(Calculation.AbsSet);
			opfs[(int)OpType.RandSet] 	= new OpFunc(Calculation.RandSet);
		}
		
		/// <summary>
		/// Codes below 16 return the table function's result. Every higher code returns false, even
		/// after it has sent a message or played an animation, so an OpList containing one always
		/// reports failure. The table must exist first, or opfs is null.
		/// </summary>
		public static bool Call(OpType op, Value v1, Value v2, GameObject agent)
		{
			if ((int)op < 16)
			{
				return opfs[(int)op](v1.valData, v2.valData, v1.valType);
			}
			
			// The component is looked up once before branching; PlayAnim, PlaySound and SwitchAnim
			// do nothing on an agent without PetCtrl, while SendMsg does not need one.
			PetCtrl pc = agent.GetComponent<PetCtrl>();
			if (op == OpType.SendMsg)
			{
				// The whole Value v2 is the message argument, not just its data.
				agent.SendMessage(v1.valData.StrVal, v2);
			}
			else if (op == OpType.PlayAnim && pc != null)
			{
				pc.PlayModelAnim(v1.valData.StrVal, v2.valData.FltVal);
			}
			else if (op == OpType.PlaySound && pc != null)
			{
				pc.PlaySound(v1.valData.StrVal);
			}
			else if (op == OpType.SwitchAnim && pc != null)
			{
				pc.ChangeToAnimation(v1.valData.StrVal, v2.valData.StrVal);
			}
			else if (op == OpType.BlendAnim)
			{
			}
			
			return false;
		}
	}
	
	/// <summary>
	/// One step of an OpList: an op code and the two operands it reads or writes.
	/// </summary>
	public class Operation
	{
		public OpType op;
		public Value valA;
		public Value valB;
		
		/// <summary>
		/// Defaults to Noop with two empty static operands, so CopyFrom and Save have operands to
		/// work on.
		/// </summary>
		public Operation()
		{
			op = OpType.Noop;
			
			valA = new Value(DataType.Static);
			valB = new Value(DataType.Static);
		}
		
		/// <summary>
		/// Operands stay null until SetA and SetB assign them.
		/// </summary>
		public Operation(OpType type)
		{
			op = type;
			valA = null;
			valB = null;
		}
		
		public void SetA(Value val)
		{
			valA = val;
		}
		
		public void SetB(Value val)
		{
			valB = val;
		}
		
		public bool Execute(GameObject agent)
		{
			return OpCode.Call(op, valA, valB, agent);
		}
		
		/// <summary>
		/// Writes the op name as an attribute and each operand into its own child element, the same
		/// names Load reads back.
		/// </summary>
		public void Save(XmlElement elem, XmlDocument doc)
		{
			elem.SetAttribute("op", op.ToString());
			
			XmlElement vElemA = doc.CreateElement("valA");
			valA.Save(vElemA);
			elem.AppendChild(vElemA);
			
			XmlElement vElemB = doc.CreateElement("valB");
			valB.Save(vElemB);
			elem.AppendChild(vElemB);
		}
		
		public void Load(XmlElement elem, STree tree)
		{
			// Enum.Parse takes the enum name exactly as Save wrote it with ToString.
			op = (OpType)Enum.Parse(typeof(OpType), elem.GetAttribute("op"));
			
			XmlElement vElemA = elem.SelectSingleNode("valA") as XmlElement;
			ValType va = (ValType)Enum.Parse(typeof(ValType), vElemA.GetAttribute("valType"));
			DataType da = (DataType)Enum.Parse(typeof(DataType), vElemA.GetAttribute("dataType"));
			// The saved "value" becomes the Value's name; Setup then either parses it as literal
			// data or looks it up by that name in the tree's lists.
			valA = new Value(da, va, vElemA.GetAttribute("value"));
			valA.Setup(tree);
			
			XmlElement vElemB = elem.SelectSingleNode("valB") as XmlElement;
			ValType vb = (ValType)Enum.Parse(typeof(ValType), vElemB.GetAttribute("valType"));
			DataType db = (DataType)Enum.Parse(typeof(DataType), vElemB.GetAttribute("dataType"));
			valB = new Value(db, vb, vElemB.GetAttribute("value"));
			valB.Setup(tree);
		}
		
		/// <summary>
		/// Copies into the operands this object already has: static operands get fresh data, while
		/// other kinds end up sharing src's ValData.
		/// </summary>
		public void CopyFrom(Operation src)
		{
			op = src.op;
			
			valA.CopyFrom(src.valA);
			
			valB.CopyFrom(src.valB);
		}
	}
	
	public class OpList
	{
		public bool expend = false;
		
		public ArrayList ops = new ArrayList();
		
		public OpList()
		{
		}
		
		public void AddOne()
		{
			ops.Add(new Operation());
		}
		
		/// <summary>
		/// Runs every operation even after one fails; the result is true only if all returned true,
		/// and an empty list returns true.
		/// </summary>
		public bool Execute(GameObject agent)
		{
			bool ret = true;
			
			foreach (Operation op in ops)
			{
				bool okay = op.Execute(agent);
				
				ret = ret && okay;
			}
			
			return ret;
		}
		
		public void Save(XmlElement elem, XmlDocument doc)
		{
			foreach (Operation op in ops)
			{
				XmlElement opElem = doc.CreateElement("operation");
				op.Save(opElem, doc);
				elem.AppendChild(opElem);
			}
		}
		
		/// <summary>
		/// Appends to the existing ops without clearing them first, so loading twice duplicates the
		/// list.
		/// </summary>
		public void Load(XmlElement elem, STree tree)
		{
			XmlNodeList xop = elem.SelectNodes("operation");
			
			foreach (XmlNode op in xop)
			{
				XmlElement opElem = op as XmlElement;
				
				Operation on = new Operation();
				
				on.Load(opElem, tree);
				
				ops.Add(on);
			}
		}
		
		/// <summary>
		/// Clears first, then builds each copy from a default Operation whose static operands
		/// CopyFrom then overwrites.
		/// </summary>
		public void CopyFrom(OpList src)
		{
			ops.Clear();
			
			foreach (Operation op in src.ops)
			{
				Operation tmp = new Operation();
				
				tmp.CopyFrom(op);
				
				ops.Add(tmp);
			}
		}
	}
}
