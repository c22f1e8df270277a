// Stand-in for MonoMod.RuntimeDetour: the chains that the game stand-in's hooked methods run
// through (On hooks), and the IL hooks that rebuild a game method with the mod's manipulators.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using Mono.Cecil;
using Mono.Cecil.Cil;
using MonoMod.Cil;

namespace MonoMod.RuntimeDetour;

public sealed class HookList<THook> where THook : Delegate
{
    readonly List<THook> hooks = [];

    public void Add(THook hook) => hooks.Add(hook);

    public void Remove(THook hook) => hooks.Remove(hook);

    /// <summary>The plain body wrapped in every hook, the last added outermost.</summary>
    public TOrig Chain<TOrig>(TOrig body, Func<THook, TOrig, TOrig> wrap)
    {
        foreach (var hook in hooks) body = wrap(hook, body);
        return body;
    }
}

/// <summary>
/// The IL manipulators of one game method. Each change reads the method's plain body afresh,
/// runs every manipulator on it in order and compiles the result, which the method runs from then on.
/// </summary>
public sealed class ILHookList<T>(System.Type owner, string plainBody) where T : Delegate
{
    static readonly Dictionary<string, System.Reflection.Emit.OpCode> opCodes = typeof(System.Reflection.Emit.OpCodes)
        .GetFields().Select(f => (System.Reflection.Emit.OpCode)f.GetValue(null)!).ToDictionary(o => o.Name!);
    readonly List<ILContext.Manipulator> manipulators = [];

    public T? Compiled { get; private set; }

    public void Add(ILContext.Manipulator manipulator)
    {
        manipulators.Add(manipulator);
        Compile();
    }

    public void Remove(ILContext.Manipulator manipulator)
    {
        manipulators.Remove(manipulator);
        Compile();
    }

    void Compile()
    {
        var plain = owner.GetMethod(plainBody, BindingFlags.Instance | BindingFlags.NonPublic)!;
        using var module = ModuleDefinition.ReadModule(owner.Assembly.Location);
        var method = module.GetType(owner.FullName).Methods.Single(m => m.Name == plainBody);
        var il = new ILContext(method);
        foreach (var manipulator in manipulators) manipulator(il);
        Compiled = manipulators.Count == 0 ? null : (T)Emit(method.Body, plain).CreateDelegate(typeof(T));
    }

    // The dynamic method is static, so the game object comes in as its first argument.
    static DynamicMethod Emit(Mono.Cecil.Cil.MethodBody body, MethodInfo plain)
    {
        var module = plain.Module;
        var dynamic = new DynamicMethod(plain.Name, plain.ReturnType,
            [plain.DeclaringType!, .. plain.GetParameters().Select(p => p.ParameterType)], plain.DeclaringType!, true);
        var gen = dynamic.GetILGenerator();
        var locals = body.Variables.Select(v => gen.DeclareLocal(
            System.Type.GetType(v.VariableType.FullName) ?? module.Assembly.GetType(v.VariableType.FullName, true)!)).ToArray();
        var labels = body.Instructions.ToDictionary(i => i, _ => gen.DefineLabel());
        foreach (var instr in body.Instructions)
        {
            gen.MarkLabel(labels[instr]);
            // Short forms become long ones: emitted code may put a branch target out of a short reach.
            var name = instr.OpCode.Name;
            var op = opCodes[name.EndsWith(".s") && name != "ldc.i4.s" ? name[..^2] : name];
            switch (instr.Operand)
            {
                case null: gen.Emit(op); break;
                case Instruction target: gen.Emit(op, labels[target]); break;
                case ILLabel label: gen.Emit(op, labels[label.Target!]); break;
                case VariableDefinition local: gen.Emit(op, locals[local.Index]); break;
                case ParameterDefinition parameter: gen.Emit(op, (short)parameter.Sequence); break;
                case FieldReference field: gen.Emit(op, module.ResolveField(field.MetadataToken.ToInt32())!); break;
                case TypeReference type: gen.Emit(op, module.ResolveType(type.MetadataToken.ToInt32())); break;
                case MethodReference callee when module.ResolveMethod(callee.MetadataToken.ToInt32()) is ConstructorInfo ctor: gen.Emit(op, ctor); break;
                case MethodReference callee: gen.Emit(op, (MethodInfo)module.ResolveMethod(callee.MetadataToken.ToInt32())!); break;
                case MethodInfo invoke: gen.Emit(op, invoke); break;
                case sbyte value: gen.Emit(op, value); break;
                case int value: gen.Emit(op, value); break;
                case float value: gen.Emit(op, value); break;
                case string value: gen.Emit(op, value); break;
                default: throw new NotSupportedException($"{instr} in {plain.Name}");
            }
        }
        return dynamic;
    }
}
