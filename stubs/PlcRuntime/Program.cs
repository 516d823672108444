// Stands in for the PLC runtime that hosts FillingSequence: a cold start, then one scan at start and
// after each line of standard input. `NAME=VALUE` writes a variable, as the I/O and the OPC server
// would; `wait MS` keeps the scan cycle running for MS ms. After each scan the variables that
// changed are printed as NAME=VALUE.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using ProConOS_eCLR;

unsafe
{
  var program = new FillingSequence();
  program.rctor();
  program.__Init();
  program.__RInit();

  var vars = new Dictionary<string, (Type Type, Func<object> Get, Action<object> Set)>();
  foreach (FieldInfo f in typeof(ResGlobalVars).GetFields())
  {
    if (!f.FieldType.IsPointer)
    {
      vars[f.Name] = (f.FieldType, () => f.GetValue(null), v => f.SetValue(null, v));
    }
  }
  foreach (FieldInfo f in typeof(ResGlobalVars.RetainedVars).GetFields())
  {
    vars[f.Name] = (f.FieldType, () => f.GetValue(*ResGlobalVars.__R), v =>
    {
      object retained = *ResGlobalVars.__R;
      f.SetValue(retained, v);
      *ResGlobalVars.__R = (ResGlobalVars.RetainedVars)retained;
    });
  }
  foreach (FieldInfo f in typeof(FillingSequence).GetFields())
  {
    if (f.FieldType.IsPrimitive)
    {
      vars[f.Name] = (f.FieldType, () => f.GetValue(program), v => f.SetValue(program, v));
    }
  }

  var last = new Dictionary<string, object>();
  void Scan()
  {
    program.__Process();
    foreach (var (name, v) in vars)
    {
      object value = v.Get();
      if (!last.TryGetValue(name, out object old) || !value.Equals(old))
      {
        Console.WriteLine($"{name}={value}");
        last[name] = value;
      }
    }
  }

  Scan();
  string line;
  while ((line = Console.ReadLine()) != null)
  {
    string[] parts = line.Split('=', 2);
    string name = parts[0].Trim();
    if (line.StartsWith("wait ") && int.TryParse(line.Substring(5), out int ms))
    {
      long end = Environment.TickCount64 + ms;
      while (Environment.TickCount64 < end)
      {
        Thread.Sleep(10);
        Scan();
      }
    }
    else if (parts.Length < 2)
    {
      Console.WriteLine($"error: expected NAME=VALUE or wait MS: {line}");
    }
    else if (!vars.TryGetValue(name, out var target))
    {
      Console.WriteLine($"error: unknown variable {name}");
    }
    else
    {
      try
      {
        target.Set(Convert.ChangeType(parts[1].Trim(), target.Type, CultureInfo.InvariantCulture));
      }
      catch (Exception e) when (e is FormatException || e is OverflowException)
      {
        Console.WriteLine($"error: {name}: {e.Message}");
      }
    }
    Scan();
  }
}
