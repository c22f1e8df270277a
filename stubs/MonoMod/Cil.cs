// Stand-in for MonoMod.Cil: a cursor over a game method's body (read with Mono.Cecil) that finds
// instruction patterns and emits code, as the mod's IL hooks use it.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace MonoMod.Cil;

public enum MoveType { Before, AfterLabel, After }

public sealed class ILLabel
{
    public Instruction? Target;
}

public sealed class ILContext(MethodDefinition method)
{
    public delegate void Manipulator(ILContext il);

    public MethodBody Body => method.Body;

    public ILLabel DefineLabel() => new();
}

public sealed class ILCursor(ILContext context)
{
    static readonly List<Delegate> delegates = [];
    readonly Mono.Collections.Generic.Collection<Instruction> instrs = context.Body.Instructions;
    int index;
    bool afterLabel;

    public int Index
    {
        get => index;
        set
        {
            index = value;
            afterLabel = false;
        }
    }

    public Instruction? Next => index < instrs.Count ? instrs[index] : null;

    public bool TryGotoNext(params Func<Instruction, bool>?[] predicates) => TryGotoNext(MoveType.Before, predicates);

    /// <summary>Moves to the next run of instructions that the predicates match (a null one matches any).</summary>
    public bool TryGotoNext(MoveType moveType, params Func<Instruction, bool>?[] predicates)
    {
        for (var i = index; i + predicates.Length <= instrs.Count; i++)
        {
            if (!Enumerable.Range(0, predicates.Length).All(k => predicates[k]?.Invoke(instrs[i + k]) ?? true)) continue;
            Index = moveType == MoveType.After ? i + predicates.Length : i;
            afterLabel = moveType == MoveType.AfterLabel;
            return true;
        }
        return false;
    }

    public void Emit(OpCode opCode) => Emit(opCode, null);

    public void Emit(OpCode opCode, object? operand)
    {
        var instr = Instruction.Create(OpCodes.Nop);
        instr.OpCode = opCode;
        instr.Operand = operand;
        if (afterLabel && Next is { } next)
        {
            // After a label: the branches that led to the next instruction lead to the emitted one.
            foreach (var other in instrs)
            {
                if (other.Operand == next) other.Operand = instr;
                else if (other.Operand is ILLabel label && label.Target == next) label.Target = instr;
            }
        }
        instrs.Insert(index, instr);
        Index = index + 1;
    }

    /// <summary>Emits a call of the delegate on the arguments on the stack: ldc.i4 id; call Invoke.</summary>
    public void EmitDelegate<T>(T cb) where T : Delegate
    {
        var types = typeof(T).GetGenericArguments();
        Emit(OpCodes.Ldc_I4, delegates.Count);
        delegates.Add(cb);
        // In this stub only Func delegates of one or two arguments work, because the count of
        // generic arguments picks Invoke1 or Invoke2; MonoMod's EmitDelegate takes delegates of
        // any shape, Action included.
        Emit(OpCodes.Call, typeof(ILCursor).GetMethod(types.Length == 2 ? nameof(Invoke1) : nameof(Invoke2))!.MakeGenericMethod(types));
    }

    public static TResult Invoke1<T1, TResult>(T1 arg1, int id) => ((Func<T1, TResult>)delegates[id])(arg1);

    public static TResult Invoke2<T1, T2, TResult>(T1 arg1, T2 arg2, int id) => ((Func<T1, T2, TResult>)delegates[id])(arg1, arg2);
}

public static class ILPatternMatchingExt
{
    public static bool MatchLdarg(this Instruction instr, int value) => instr.OpCode.Code switch
    {
        >= Code.Ldarg_0 and <= Code.Ldarg_3 => instr.OpCode.Code - Code.Ldarg_0 == value,
        Code.Ldarg_S or Code.Ldarg => ((ParameterDefinition)instr.Operand).Sequence == value,
        _ => false,
    };

    public static bool MatchLdcI4(this Instruction instr, int value) => instr.OpCode.Code switch
    {
        >= Code.Ldc_I4_M1 and <= Code.Ldc_I4_8 => instr.OpCode.Code - Code.Ldc_I4_0 == value,
        Code.Ldc_I4_S => (sbyte)instr.Operand == value,
        Code.Ldc_I4 => (int)instr.Operand == value,
        _ => false,
    };

    public static bool MatchStloc(this Instruction instr, out int value)
    {
        value = instr.OpCode.Code switch
        {
            >= Code.Stloc_0 and <= Code.Stloc_3 => instr.OpCode.Code - Code.Stloc_0,
            Code.Stloc_S or Code.Stloc => ((VariableDefinition)instr.Operand).Index,
            _ => -1,
        };
        return value != -1;
    }

    public static bool MatchLdfld<T>(this Instruction instr, string name) => instr.OpCode.Code == Code.Ldfld && IsField<T>(instr.Operand, name);

    public static bool MatchLdsfld<T>(this Instruction instr, string name) => instr.OpCode.Code == Code.Ldsfld && IsField<T>(instr.Operand, name);

    // Cecil writes a nested type as A/B, reflection as A+B.
    static bool IsField<T>(object operand, string name) =>
        operand is FieldReference field && field.Name == name && field.DeclaringType.FullName.Replace('/', '+') == typeof(T).FullName;

    public static bool MatchCall(this Instruction instr, out MethodReference? value)
    {
        value = instr.Operand as MethodReference;
        return instr.OpCode.Code == Code.Call;
    }

    public static bool MatchIsinst(this Instruction instr, out TypeReference? value)
    {
        value = instr.Operand as TypeReference;
        return instr.OpCode.Code == Code.Isinst;
    }

    public static bool MatchBrtrue(this Instruction instr, out ILLabel? value) => MatchBranch(instr, Code.Brtrue, Code.Brtrue_S, out value);

    public static bool MatchBrfalse(this Instruction instr, out ILLabel? value) => MatchBranch(instr, Code.Brfalse, Code.Brfalse_S, out value);

    static bool MatchBranch(Instruction instr, Code code, Code shortCode, out ILLabel? value)
    {
        value = instr.OpCode.Code == code || instr.OpCode.Code == shortCode
            ? instr.Operand as ILLabel ?? new ILLabel { Target = (Instruction)instr.Operand }
            : null;
        return value != null;
    }
}
