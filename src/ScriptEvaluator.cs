using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.IO;
using System.Reflection;
using System.Text;

internal static class ScriptEvaluator
{
  /// <summary>
  /// Only public static methods are called, since no instance of the compiled type is created.
  /// Returns false if the method is missing or not static.
  /// </summary>
  internal static bool InvokeStatic(Assembly assemblyContainer, string assemblyTypeName, string functionName, out object functionResult, object[] useParams)
  {
    Type getType = assemblyContainer.GetType(assemblyTypeName);
    // An unknown type name makes getType null and this line throws.
    MethodInfo info = getType.GetMethod(functionName);

    // The function call will need to be static. We can't construct a temporary custom class instance.
    if (info != null && info.IsStatic)
    {
      functionResult = info.Invoke(null, useParams);
      return true;
    }

    functionResult = null;
    return false;
  }

  internal static int CountErrors(string currentLanguage, string scriptIn)
  {
    // Null or empty scripts report zero errors without compiling; warnings are not counted.
    if ((scriptIn != null) && (scriptIn.Length > 0x0))
    {
      List<CompilerError> errorInfo = new List<CompilerError>();

      CompileSource(currentLanguage, scriptIn, errorInfo);

      int errors = 0x0;

      foreach (CompilerError errorItem in errorInfo)
      {
        if (!errorItem.IsWarning)
        {
          errors++;
        }
      }

      return errors;
    }
    else
    {
      return 0x0;
    }
  }

  internal static void DeleteTempFiles(ref Assembly assemblyIn, ref CompilerParameters compilerState)
  {
    assemblyIn = null;

    if ((compilerState != null) && (compilerState.TempFiles != null) && (compilerState.TempFiles.Count > 0x0) && (compilerState.TempFiles.TempDir.Length > 0x0))
    {
      TempFileCollection tempFilesCleaning = new TempFileCollection();

      foreach (string tempFile in compilerState.TempFiles)
      {
        tempFilesCleaning.AddFile(tempFile, false);
      }

      tempFilesCleaning.Delete();
    }

    compilerState = null;
  }

  internal static void CompileSource(string currentLanguage, string scriptIn, List<CompilerError> errorsOut)
  {
    Assembly assemblyActive = null;
    CompilerParameters compilerState;

    assemblyActive = CompileAssembly(currentLanguage, scriptIn, errorsOut, string.Empty, false, out compilerState);

    DeleteTempFiles(ref assemblyActive, ref compilerState);
  }

  internal static string WrapExpression(string currentFunction)
  {
    return StringDecoder.Decode(-1375296374) + currentFunction + StringDecoder.Decode(-1375296338);
  }

  /// <summary>
  /// Checks to see if the input script's first character is '?'.
  /// </summary>
  /// <param name="script"></param>
  /// <returns></returns>
  internal static bool IsEscaped(string script)
  {
    return script.Length > 0 && script[0] == '?';
  }

  internal static bool NeedsSemicolon(string script)
  {
    // An empty char array trims white space.
    string scriptToProcess = script.TrimEnd(new char[] { });
    return !scriptToProcess.EndsWith(StringDecoder.Decode(-1375296152)) && !scriptToProcess.EndsWith(StringDecoder.Decode(-1375312947));
  }

  /// <summary>
  /// Compiles and runs a script placed between a prefix and a suffix, returning the result or the errors as text.
  /// </summary>
  /// <param name="script">The script that will need to be compiled.</param>
  /// <param name="prefix">The text placed before the script.</param>
  /// <param name="suffix">The text placed after the script.</param>
  /// <param name="typeName">The name of the type holding the entry function.</param>
  /// <param name="functionEntryName">The entry function's name.</param>
  /// <param name="usingsSource">The text the references are taken from.</param>
  /// <param name="useArgs">The arguments passed to the entry function.</param>
  /// <returns></returns>
  internal static string EvaluateExpression(string script, string prefix, string suffix, string typeName, string functionEntryName, string usingsSource, object[] useArgs)
  {
    List<CompilerError> prepareErrors = new List<CompilerError>();	//used to obtain the error array
    int exactLineDifferential; // To offset errors upon script intake so line counting begins at 1.
    Exception loadException;

    // The prefix's line count is passed on so error line numbers can be made relative to the
    // user's script.
    exactLineDifferential = CountTextLines(prefix);

    // A leading '?' is stripped and the rest is wrapped in the same format as a script that needs
    // a semicolon.
    if (IsEscaped(script))
    {
      script = string.Format(StringDecoder.Decode(-1375296160), script.Substring(1));
    }
    else if (NeedsSemicolon(script))
    {
      script = string.Format(StringDecoder.Decode(-1375296160), script);
    }

    return FormatResult(script, prefix, suffix, StringDecoder.Decode(-1375310983), typeName, functionEntryName, usingsSource, prepareErrors, exactLineDifferential, out loadException, useArgs);
  }

  internal static string FormatResult(string script, string prefix, string suffix, string language, string typeName, string functionEntryName, string usingsSource, List<CompilerError> compilerErrors, int exactLineDifferential, out Exception loadException, object[] useArgs)
  {
    object funcRetObj = RunEvaluation(script, prefix, suffix, language, compilerErrors, out loadException, typeName, functionEntryName, usingsSource, useArgs);
    StringBuilder chartRetVal = new StringBuilder();

    if (funcRetObj != null)
    {
      chartRetVal.Append(funcRetObj.ToString());
    }

    if (compilerErrors.Count > 0x0)
    {
      foreach (CompilerError err in compilerErrors)
      {
        chartRetVal.AppendLine(CompilerErrorFormatter.ToString(err, exactLineDifferential));
      }

      // Trim trailing lines.
      if (chartRetVal.Length >= 0x2)
      {
        chartRetVal.Length -= 0x2;
      }

      return chartRetVal.ToString();
    }
    else if (loadException != null)
    {
      chartRetVal.Append(string.Format(StringDecoder.Decode(-1375296142), loadException.GetType().FullName, loadException.Message));
    }
    else if (funcRetObj == null)
    {
      chartRetVal.Append(StringDecoder.Decode(-1375296127));
    }

    return chartRetVal.ToString().TrimEnd(new char[] { });
  }

  internal static object RunEvaluation(string script, string prefix, string suffix, string language, List<CompilerError> compilerErrors, out Exception loadException, string typeName, string functionEntryName, string usingsSource, object[] useArgs)
  {
    //fortify and finalize script
    loadException = null;
    // Order matters: the source is assembled first, then usings from usingsSource are appended,
    // and CompileAssembly later pulls them out as references.
    script = string.Format(StringDecoder.Decode(-1375296051), prefix, script, suffix);
    script += WrapExpression(typeName);
    script += BuildUsings(language, usingsSource);

    //compile the script and get the resulting assembly pointer
    CompilerParameters compilerState;
    Assembly assemblyActive = CompileAssembly(language, script, compilerErrors, string.Empty, false, out compilerState);
    object functionResult;
    ResultCollector resultTypeCheck;

    try
    {
      if (assemblyActive != null)
      {
        // Prepare for the result storage.
        resultTypeCheck = new ResultCollector();

        // for typed values
        InvokeStatic(assemblyActive, typeName, StringDecoder.Decode(-1375296048), out functionResult, new object[1]{ resultTypeCheck });

        try
        {
          if (InvokeStatic(assemblyActive, typeName, functionEntryName, out functionResult, useArgs))
          {
            if (resultTypeCheck.HasResult())
            {
              functionResult = resultTypeCheck.GetResult();
            }
            else
            {
              functionResult = null;
            }

            return functionResult;
          }
          else
          {
            throw new InvalidOperationException(StringDecoder.Decode(-1375296027));
          }
        }
        catch (Exception ex)
        {
          // The base exception is kept, so a reflection wrapper does not hide the script's own
          // error.
          loadException = ex.GetBaseException();

          if (resultTypeCheck.HasResult())
          {
            functionResult = resultTypeCheck.GetResult();
          }
          else
          {
            functionResult = null;
          }
        }

        return functionResult;
      }
      else
      {
        // A failed compile returns an empty string, and the errors are in compilerErrors.
        return string.Empty;
      }
    }
    finally
    {
      // Temp files are deleted on every path, including after exceptions.
      DeleteTempFiles(ref assemblyActive, ref compilerState);
    }
  }

  internal static string BuildUsings(string language, string command)
  {
    StringBuilder localImports = new StringBuilder();
    string bufferImports = command;

    CodeDomProvider provider = CodeDomProvider.CreateProvider(language);
    bool caseSensitive = provider.LanguageOptions != LanguageOptions.CaseInsensitive;

    HashSet<string> imports = new HashSet<string>();

    ExtractReferences(caseSensitive, ref bufferImports, imports);

    foreach (string import in imports)
    {
      localImports.Append(string.Format(StringDecoder.Decode(-1375319206), StringDecoder.Decode(-1375337979), StringDecoder.Decode(-1375294970), import));
    }

    return localImports.ToString();
  }

  internal static Assembly CompileAssembly(string language, string script, List<CompilerError> errors, string tempDir, bool debug, out CompilerParameters parms)
  {
    CodeDomProvider provider = CodeDomProvider.CreateProvider(language);
    bool caseSensitive = provider.LanguageOptions != LanguageOptions.CaseInsensitive;

    // The caller's list is cleared, so it holds only this compile's errors.
    errors.Clear();

    parms = new CompilerParameters();

    HashSet<string> imports = new HashSet<string>();

    ExtractReferences(caseSensitive, ref script, imports);

    Assembly thisAssembly = Assembly.GetExecutingAssembly();

    foreach (AssemblyName refAssemblyName in thisAssembly.GetReferencedAssemblies())
    {
      // Every assembly this program references is also referenced by the script, along with this
      // assembly itself.
      imports.Add(Assembly.Load(refAssemblyName).Location);
    }


    imports.Add(thisAssembly.Location);


    foreach (string import in imports)
    {
      parms.ReferencedAssemblies.Add(import);
    }

    //no debug mode, compile assembly in memory
    if (!debug)
    {
      parms.GenerateInMemory = true;
    }
    //debug mode, force codedom to create temp files in the working folder and keep them
    else
    {
      parms.GenerateInMemory = false;

      if (!Directory.Exists(tempDir))
      {
        Directory.CreateDirectory(tempDir);
      }

      parms.TempFiles = new TempFileCollection(tempDir, true);
      parms.IncludeDebugInformation = true;
      parms.TempFiles.KeepFiles = true;
    }

    //Compile the program and return errors if any
    CompilerResults results = provider.CompileAssemblyFromSource(parms, script);

    //If the COMPILE failed …
    if (results.Errors.Count > 0x0)
    {
      //  return the errors to the caller function
      foreach (CompilerError glErr in results.Errors)
      {
        errors.Add(glErr);
      }

      return null;
    }

    return results.CompiledAssembly;
  }

  /// <summary>
  /// Repeatedly finds the keyword, takes the delimited segment around it, records the reference if
  /// the segment starts with the keyword, and removes the segment. The loop stops only once no
  /// occurrence is left.
  /// </summary>
  internal static void ExtractReferences(bool caseSensitive, ref string script, HashSet<string> imports)
  {
    int findUsing;
    StringComparison compareStyle = caseSensitive ? StringComparison.CurrentCulture : StringComparison.CurrentCultureIgnoreCase;

    // find any using parameters and clean up
    while ((findUsing = script.IndexOf(StringDecoder.Decode(-1375294970), compareStyle)) != -0x1)
    {
      // define current bounds of the using find
      int beginIndex = script.LastIndexOf(StringDecoder.Decode(-1375337979), findUsing);
      if (beginIndex == -0x1)
      {
        beginIndex = 0x0;
      }

      int endIndex = script.IndexOf(StringDecoder.Decode(-1375337979), findUsing);
      if (endIndex == -0x1)
      {
        endIndex = script.Length;
      }

      // parse the import
      string imported = script.Substring(beginIndex, endIndex - beginIndex).Trim();

      if (imported.StartsWith(StringDecoder.Decode(-1375294970), compareStyle))
      {
        // remove the keyword and resolve the reference for the assembler
        string import = ResolveAssemblyPath(imported.Remove(0, StringDecoder.Decode(-1375294970).Length));

        imports.Add(import);
      }

      // remove the scope, unless sitting on the beginning of the string
      if (beginIndex != 0)
      {
        beginIndex += StringDecoder.Decode(-1375337979).Length;
      }

      script = script.Remove(beginIndex, endIndex - beginIndex);
    }
  }

  internal static string FindInstalledAssembly(string reference)
  {
    string value = reference;
    string programs = Environment.GetEnvironmentVariable(StringDecoder.Decode(-1375294936));

    // Pick the latest available version.
    AssemblyName bestSoFar = null;
    String[] availableRuntimes = Directory.GetDirectories(Path.Combine(programs, StringDecoder.Decode(-1375294919)));
    string availableRuntimePath;
    string[] availableRuntimeFiles;
    Assembly loadPath;
    AssemblyName compareName;

    foreach (string currentAvailableRuntime in availableRuntimes)
    {
      availableRuntimePath = Path.GetFileName(currentAvailableRuntime);

      if (availableRuntimePath == reference)
      {
        availableRuntimeFiles = Directory.GetDirectories(currentAvailableRuntime);
        foreach (string versionDirectory in availableRuntimeFiles)
        {
          String[] availableRuntimeLibraries = Directory.GetFiles(versionDirectory);
          foreach (string currentRuntimeLibrary in availableRuntimeLibraries)
          {
            try
            {
              loadPath = Assembly.LoadFile(currentRuntimeLibrary);
              compareName = loadPath.GetName(false);

              //if nothing was found yet or the file is the highest version, record the new location
              if (bestSoFar == null || bestSoFar.Version < compareName.Version)
              {
                value = loadPath.Location;
                bestSoFar = compareName;
              }
            }
            catch
            {
              //skip
            }
          }
        }
      }
    }

    return value;
  }

  internal static string ResolveAssemblyPath(string trimmed)
  {
    //checks to see if the reference has been already resolved
    string currDir;
    // Results are cached by the reference text, including results that fell back to the unresolved
    // text.
    if (AssemblyPathCache.TryGetValue(trimmed, out currDir))
    {
      return currDir;
    }

    //retrieve the path and store it for later use
    string value = trimmed;
    Assembly foundAssembly = null;

    try
    {
      foundAssembly = Assembly.Load(trimmed);
    }
    catch
    {

    }

    //if not loadable, look for an installed one
    if (foundAssembly == null)
    {
      value = FindInstalledAssembly(trimmed);
    }
    //or set to the loaded location
    else
    {
      value = foundAssembly.Location;
    }

    //save this new value
    AssemblyPathCache[trimmed] = value;
    return value;
  }

  /// <summary>
  /// Count the number of lines found in a string.
  /// </summary>
  /// <param name="input">The string to count lines from.</param>
  /// <returns>Returns the number of lines found.</returns>
  public static int CountTextLines(string input)
  {
    // Line endings are normalised first so each break is counted once. An empty string has 0
    // lines, and "a\nb" has 2.
    input = input.Replace(StringDecoder.Decode(-1375324586), StringDecoder.Decode(-1375337979));

    int count = (input.Length > 0) ? 0x1 : 0x0;

    for (int i = 0x0; i < input.Length; i++)
    {
      if (input[i] == '\n')
      {
        count++;
      }
    }

    return count;
  }

  internal static Dictionary<string, string> AssemblyPathCache = new Dictionary<string, string>();
}
