using System;
using System.Reflection;
using System.IO;
using MathWorks.MATLAB.NET.Arrays;
using MathWorks.MATLAB.NET.Utility;


namespace CurveFitterDriver
{

  /// <summary>
  /// The CurveFitterDriver class provides a CLS compliant interface to the M-functions
  /// contained in the files:
  /// <newpara></newpara>
  /// $(MCRROOT)/extern/PackagedCurveFitterDriver/Work/CurveFitterDriver.m
  /// </summary>
  /// <remarks>
  /// @Version 0.0.0.0
  /// </remarks>
  public class CurveFitterDriver : IDisposable
  {
    #region Constructors

    /// <summary internal= "true">
    /// The static constructor instantiates and initializes the MATLAB Compiler Runtime
    /// instance.
    /// </summary>
    static CurveFitterDriver()
    {
      // Runs once per application domain, before the first instance is built or a static member is
      // touched. Inside the try, every failure is stored in ex_ rather than escaping, so the type
      // stays loadable and the error surfaces later from the instance constructor.
      if (MWMCR.MCRAppInitialized)
      {
        // Anything thrown while locating the archive or starting the runtime lands in the catch
        // below. This includes a location with no backslash in it.
        try
        {
          Assembly assembly= Assembly.GetExecutingAssembly();

          // Location is the full path of the loaded assembly file, including the file name.
          string ctfFilePath= assembly.Location;

          // The platform's directory separator (a backslash on Windows). If there is none, this is
          // -1, Remove throws, and the catch records the failure.
          int lastDelimiter= ctfFilePath.LastIndexOf(Path.DirectorySeparatorChar);

          // Drops the last separator and everything after it. For example,
          // "D:\tools\bin\CurveFitterDriver.dll" becomes "D:\tools\bin", with no trailing
          // separator.
          ctfFilePath= ctfFilePath.Remove(lastDelimiter, (ctfFilePath.Length - lastDelimiter));

          // This name is matched as a substring, not compared whole.
          string ctfFileName = "CurveFitterDriver.ctf";

          // Stays null when no embedded resource name contains the archive name.
          Stream embeddedCtfStream = null;

          String[] resourceStrings = assembly.GetManifestResourceNames();

          foreach (String name in resourceStrings)
          {
            // Embedded resource names carry a namespace prefix, so a substring test finds the
            // archive whatever that prefix is.
            if (name.Contains(ctfFileName))
            {
              embeddedCtfStream = assembly.GetManifestResourceStream(name);
              // The first matching name in manifest order wins; any later match is ignored.
              break;
            }
          }
          // This is the only assignment of mcr. If anything above throws, mcr remains null and ex_
          // is set instead. The directory and the embedded stream are passed together, and the
          // stream may be null.
          mcr= new MWMCR("",
                         ctfFilePath, embeddedCtfStream, true);
        }
        catch(Exception ex)
        {
          // Wraps the cause as the inner exception so the original failure is kept for callers of
          // the instance constructor.
          ex_= new Exception("MWArray assembly failed to be initialized", ex);
        }
      }
      else
      {
        // When the runtime application is not initialized, no runtime instance is attempted and
        // mcr stays null. The stored exception then makes every later construction fail.
        ex_= new ApplicationException("MWArray assembly could not be initialized");
      }
    }
        
        
    /// <summary>
    /// Constructs a new instance of the CurveFitterDriver class.
    /// </summary>
    public CurveFitterDriver()
    {
      // An instance can only exist when ex_ is null, which means mcr was assigned. That is why
      // every method below calls mcr without a null check.
      if(ex_ != null)
      {
        // Every failed construction throws this same stored exception object. Initialization is
        // never retried, because the static constructor runs only once.
        throw ex_;
      }
    }


    #endregion Constructors

    #region Finalize

    /// <summary internal= "true">
    /// Class destructor called by the CLR garbage collector.
    /// </summary>
    ~CurveFitterDriver()
    {
      // The finalizer passes false because other managed objects may already have been finalized
      // by the time it runs.
      Dispose(false);
    }


    /// <summary>
    /// Frees the native resources associated with this object
    /// </summary>
    public void Dispose()
    {
      // Dispose(true) marks the explicit path; repeated calls are harmless because of the flag
      // check.
      Dispose(true);

      // After an explicit dispose the finalizer has nothing left to do, so it is taken off the
      // finalization queue.
      GC.SuppressFinalize(this);
    }


    /// <summary internal= "true">
    /// Internal dispose function
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // Only this instance's flag changes. The runtime instance in mcr is static and shared, so
      // disposing one wrapper leaves it running for every other instance.
      if (! disposed)
      {
        disposed= true;
      }
    }
    #endregion Finalize

    #region Methods

    /// <summary>
    /// Provides a single output, 0-input Objectargs method interface to the DotNetDriver M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function DotNetDriver(input_dir, control)
    /// </remarks>
    public void DotNetDriver()
    {
      // Requests zero outputs, so the function runs only for its effects and any return values are
      // discarded. The empty array means the function sees no arguments at all.
      mcr.EvaluateFunction(0, "DotNetDriver", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input Objectargs method interface to the DotNetDriver M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function DotNetDriver(input_dir, control)
    /// </remarks>
    /// <param name="input_dir">Input argument #1</param>
    public void DotNetDriver(MWArray input_dir)
    {
      // Arguments are positional. This one is bound to input_dir, and control is left unset on the
      // M side.
      mcr.EvaluateFunction(0, "DotNetDriver", input_dir);
    }


    /// <summary>
    /// Provides a single output, 2-input Objectargs method interface to the DotNetDriver M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function DotNetDriver(input_dir, control)
    /// </remarks>
    /// <param name="input_dir">Input argument #1</param>
    /// <param name="control">Input argument #2</param>
    public void DotNetDriver(MWArray input_dir, MWArray control)
    {
      // The order must match the M signature: input_dir first, control second.
      mcr.EvaluateFunction(0, "DotNetDriver", input_dir, control);
    }


    /// <summary>
    /// Provides the standard 0-input Objectargs method interface to the DotNetDriver M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function DotNetDriver(input_dir, control)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] DotNetDriver(int numArgsOut)
    {
      // The caller chooses how many outputs to request, and the returned array holds them in M
      // output order.
      return mcr.EvaluateFunction(numArgsOut, "DotNetDriver", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input Objectargs method interface to the DotNetDriver M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function DotNetDriver(input_dir, control)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="input_dir">Input argument #1</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] DotNetDriver(int numArgsOut, MWArray input_dir)
    {
      // Same as the zero-output form, but returns whatever outputs numArgsOut asks for.
      return mcr.EvaluateFunction(numArgsOut, "DotNetDriver", input_dir);
    }

    /// <summary>
    /// Provides the standard 2-input Objectargs method interface to the DotNetDriver M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function DotNetDriver(input_dir, control)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="input_dir">Input argument #1</param>
    /// <param name="control">Input argument #2</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] DotNetDriver(int numArgsOut, MWArray input_dir, MWArray control)
    {
      // Both inputs go in M signature order. The requested output count is passed through
      // unchanged.
      return mcr.EvaluateFunction(numArgsOut, "DotNetDriver", input_dir, control);
    }

    /// <summary>
    /// Provides a single output, 0-input Objectargs method interface to the fit_k_exp_v11 M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function fit_k_exp_v11(input_dir, control)
    /// </remarks>
    public void fit_k_exp_v11()
    {
      // Zero outputs are requested, so this call is for the fit's effects only.
      mcr.EvaluateFunction(0, "fit_k_exp_v11", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input Objectargs method interface to the fit_k_exp_v11 M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function fit_k_exp_v11(input_dir, control)
    /// </remarks>
    /// <param name="input_dir">Input argument #1</param>
    public void fit_k_exp_v11(MWArray input_dir)
    {
      // Only input_dir is supplied; control is left unset on the M side.
      mcr.EvaluateFunction(0, "fit_k_exp_v11", input_dir);
    }


    /// <summary>
    /// Provides a single output, 2-input Objectargs method interface to the fit_k_exp_v11 M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function fit_k_exp_v11(input_dir, control)
    /// </remarks>
    /// <param name="input_dir">Input argument #1</param>
    /// <param name="control">Input argument #2</param>
    public void fit_k_exp_v11(MWArray input_dir, MWArray control)
    {
      // Inputs go in M signature order: input_dir, then control.
      mcr.EvaluateFunction(0, "fit_k_exp_v11", input_dir, control);
    }


    /// <summary>
    /// Provides the standard 0-input Objectargs method interface to the fit_k_exp_v11 M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function fit_k_exp_v11(input_dir, control)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] fit_k_exp_v11(int numArgsOut)
    {
      // The output count comes from the caller and is passed straight to the runtime.
      return mcr.EvaluateFunction(numArgsOut, "fit_k_exp_v11", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input Objectargs method interface to the fit_k_exp_v11 M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function fit_k_exp_v11(input_dir, control)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="input_dir">Input argument #1</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] fit_k_exp_v11(int numArgsOut, MWArray input_dir)
    {
      // Returns numArgsOut outputs in M output order.
      return mcr.EvaluateFunction(numArgsOut, "fit_k_exp_v11", input_dir);
    }

    /// <summary>
    /// Provides the standard 2-input Objectargs method interface to the fit_k_exp_v11 M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function fit_k_exp_v11(input_dir, control)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="input_dir">Input argument #1</param>
    /// <param name="control">Input argument #2</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] fit_k_exp_v11(int numArgsOut, MWArray input_dir, MWArray control)
    {
      // Inputs go in signature order; the output count is the caller's.
      return mcr.EvaluateFunction(numArgsOut, "fit_k_exp_v11", input_dir, control);
    }

    /// <summary>
    /// Provides a single output, 0-input Objectargs method interface to the pade M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument P.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray pade()
    {
      // The single-output form returns only P. Q and stable are never produced through this
      // overload.
      return mcr.EvaluateFunction("pade", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input Objectargs method interface to the pade M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <param name="A">Input argument #1</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument P.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray pade(MWArray A)
    {
      // Only A is supplied; B, C and num_poles are left unset on the M side.
      return mcr.EvaluateFunction("pade", A);
    }


    /// <summary>
    /// Provides a single output, 2-input Objectargs method interface to the pade M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <param name="A">Input argument #1</param>
    /// <param name="B">Input argument #2</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument P.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray pade(MWArray A, MWArray B)
    {
      // A and B are bound positionally. Swapping them changes which M parameter each fills.
      return mcr.EvaluateFunction("pade", A, B);
    }


    /// <summary>
    /// Provides a single output, 3-input Objectargs method interface to the pade M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <param name="A">Input argument #1</param>
    /// <param name="B">Input argument #2</param>
    /// <param name="C">Input argument #3</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument P.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray pade(MWArray A, MWArray B, MWArray C)
    {
      // num_poles is omitted, so the M function sees three inputs.
      return mcr.EvaluateFunction("pade", A, B, C);
    }


    /// <summary>
    /// Provides a single output, 4-input Objectargs method interface to the pade M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <param name="A">Input argument #1</param>
    /// <param name="B">Input argument #2</param>
    /// <param name="C">Input argument #3</param>
    /// <param name="num_poles">Input argument #4</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument P.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray pade(MWArray A, MWArray B, MWArray C, MWArray num_poles)
    {
      // Still returns only P. To get Q and stable as well, use the numArgsOut form with 3; the
      // outputs then come back in the order P, Q, stable.
      return mcr.EvaluateFunction("pade", A, B, C, num_poles);
    }






    /// <summary>
    /// Provides the standard 0-input Objectargs method interface to the pade M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] pade(int numArgsOut)
    {
      // The number of outputs requested decides how many of P, Q, stable come back, always counted
      // from P.
      return mcr.EvaluateFunction(numArgsOut, "pade", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input Objectargs method interface to the pade M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="A">Input argument #1</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] pade(int numArgsOut, MWArray A)
    {
      // With numArgsOut 2, for example, the result holds P and Q but not stable.
      return mcr.EvaluateFunction(numArgsOut, "pade", A);
    }


    /// <summary>
    /// Provides the standard 2-input Objectargs method interface to the pade M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="A">Input argument #1</param>
    /// <param name="B">Input argument #2</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] pade(int numArgsOut, MWArray A, MWArray B)
    {
      // Inputs A and B are bound in signature order.
      return mcr.EvaluateFunction(numArgsOut, "pade", A, B);
    }


    /// <summary>
    /// Provides the standard 3-input Objectargs method interface to the pade M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="A">Input argument #1</param>
    /// <param name="B">Input argument #2</param>
    /// <param name="C">Input argument #3</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] pade(int numArgsOut, MWArray A, MWArray B, MWArray C)
    {
      // Three inputs are passed, so num_poles is absent on the M side.
      return mcr.EvaluateFunction(numArgsOut, "pade", A, B, C);
    }


    /// <summary>
    /// Provides the standard 4-input Objectargs method interface to the pade M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="A">Input argument #1</param>
    /// <param name="B">Input argument #2</param>
    /// <param name="C">Input argument #3</param>
    /// <param name="num_poles">Input argument #4</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] pade(int numArgsOut, MWArray A, MWArray B, MWArray C, MWArray 
                          num_poles)
    {
      // With numArgsOut 3 the returned array is P, Q, stable, in that order.
      return mcr.EvaluateFunction(numArgsOut, "pade", A, B, C, num_poles);
    }

    /// <summary>
    /// Provides an interface for the pade M-function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function [P,Q,stable] = pade(A,B,C,num_poles)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name= "argsOut"> Array of MWArray output arguments.</param>
    /// <param name= "argsIn"> Array of MWArray input arguments.</param>
    public void pade(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn is passed positionally as A, B, C, num_poles. argsOut is passed by reference so the
      // runtime can fill in the requested outputs.
      mcr.EvaluateFunction("pade", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input Objectargs method interface to the readStruct M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function struct = readStruct(file)
    /// </remarks>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument struct.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray readStruct()
    {
      // Called with no file argument; only the struct output is returned.
      return mcr.EvaluateFunction("readStruct", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input Objectargs method interface to the readStruct M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function struct = readStruct(file)
    /// </remarks>
    /// <param name="file">Input argument #1</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument struct.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray readStruct(MWArray file)
    {
      // The single output is the struct read from the given file argument.
      return mcr.EvaluateFunction("readStruct", file);
    }


    /// <summary>
    /// Provides the standard 0-input Objectargs method interface to the readStruct M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function struct = readStruct(file)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] readStruct(int numArgsOut)
    {
      // The output count is the caller's, and only one output is declared by the M function.
      return mcr.EvaluateFunction(numArgsOut, "readStruct", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input Objectargs method interface to the readStruct M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function struct = readStruct(file)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="file">Input argument #1</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] readStruct(int numArgsOut, MWArray file)
    {
      // Returns the requested outputs in M order, starting with struct.
      return mcr.EvaluateFunction(numArgsOut, "readStruct", file);
    }



    /// <summary>
    /// Provides an interface for the readStruct M-function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function struct = readStruct(file)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name= "argsOut"> Array of MWArray output arguments.</param>
    /// <param name= "argsIn"> Array of MWArray input arguments.</param>
    public void readStruct(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn is bound positionally to file. argsOut is filled through the reference.
      mcr.EvaluateFunction("readStruct", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input Objectargs method interface to the readStructComments M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function comments = readStructComments(file)
    /// </remarks>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument comments.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray readStructComments()
    {
      // Called with no file argument; only comments is returned.
      return mcr.EvaluateFunction("readStructComments", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input Objectargs method interface to the readStructComments M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function comments = readStructComments(file)
    /// </remarks>
    /// <param name="file">Input argument #1</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument comments.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray readStructComments(MWArray file)
    {
      // The single output is the comments read from the given file argument.
      return mcr.EvaluateFunction("readStructComments", file);
    }


    /// <summary>
    /// Provides the standard 0-input Objectargs method interface to the readStructComments M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function comments = readStructComments(file)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] readStructComments(int numArgsOut)
    {
      // The output count is passed straight to the runtime.
      return mcr.EvaluateFunction(numArgsOut, "readStructComments", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input Objectargs method interface to the readStructComments M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function comments = readStructComments(file)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="file">Input argument #1</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] readStructComments(int numArgsOut, MWArray file)
    {
      // Returns the requested outputs starting with comments.
      return mcr.EvaluateFunction(numArgsOut, "readStructComments", file);
    }



    /// <summary>
    /// Provides an interface for the readStructComments M-function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function comments = readStructComments(file)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name= "argsOut"> Array of MWArray output arguments.</param>
    /// <param name= "argsIn"> Array of MWArray input arguments.</param>
    public void readStructComments(int numArgsOut, ref MWArray[] argsOut, MWArray[] 
                                   argsIn)
    {
      // argsIn is bound positionally to file. argsOut is filled through the reference.
      mcr.EvaluateFunction("readStructComments", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input Objectargs method interface to the weightDecay M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function dw_y = weightDecay(m, n, up)
    /// </remarks>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument dw_y.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray weightDecay()
    {
      // Called with no arguments; only dw_y is returned.
      return mcr.EvaluateFunction("weightDecay", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input Objectargs method interface to the weightDecay M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function dw_y = weightDecay(m, n, up)
    /// </remarks>
    /// <param name="m">Input argument #1</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument dw_y.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray weightDecay(MWArray m)
    {
      // Only m is supplied; n and up are left unset on the M side.
      return mcr.EvaluateFunction("weightDecay", m);
    }


    /// <summary>
    /// Provides a single output, 2-input Objectargs method interface to the weightDecay M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function dw_y = weightDecay(m, n, up)
    /// </remarks>
    /// <param name="m">Input argument #1</param>
    /// <param name="n">Input argument #2</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument dw_y.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray weightDecay(MWArray m, MWArray n)
    {
      // m and n are bound positionally; up is omitted.
      return mcr.EvaluateFunction("weightDecay", m, n);
    }


    /// <summary>
    /// Provides a single output, 3-input Objectargs method interface to the weightDecay M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function dw_y = weightDecay(m, n, up)
    /// </remarks>
    /// <param name="m">Input argument #1</param>
    /// <param name="n">Input argument #2</param>
    /// <param name="up">Input argument #3</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument dw_y.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray weightDecay(MWArray m, MWArray n, MWArray up)
    {
      // All three inputs go in signature order: m, n, up.
      return mcr.EvaluateFunction("weightDecay", m, n, up);
    }






    /// <summary>
    /// Provides the standard 0-input Objectargs method interface to the weightDecay M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function dw_y = weightDecay(m, n, up)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] weightDecay(int numArgsOut)
    {
      // The output count comes from the caller.
      return mcr.EvaluateFunction(numArgsOut, "weightDecay", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input Objectargs method interface to the weightDecay M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function dw_y = weightDecay(m, n, up)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="m">Input argument #1</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] weightDecay(int numArgsOut, MWArray m)
    {
      // Returns the requested outputs starting with dw_y.
      return mcr.EvaluateFunction(numArgsOut, "weightDecay", m);
    }


    /// <summary>
    /// Provides the standard 2-input Objectargs method interface to the weightDecay M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function dw_y = weightDecay(m, n, up)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="m">Input argument #1</param>
    /// <param name="n">Input argument #2</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] weightDecay(int numArgsOut, MWArray m, MWArray n)
    {
      // m and n are passed; up is omitted.
      return mcr.EvaluateFunction(numArgsOut, "weightDecay", m, n);
    }


    /// <summary>
    /// Provides the standard 3-input Objectargs method interface to the weightDecay M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function dw_y = weightDecay(m, n, up)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="m">Input argument #1</param>
    /// <param name="n">Input argument #2</param>
    /// <param name="up">Input argument #3</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] weightDecay(int numArgsOut, MWArray m, MWArray n, MWArray up)
    {
      // All three inputs are passed in signature order.
      return mcr.EvaluateFunction(numArgsOut, "weightDecay", m, n, up);
    }

    /// <summary>
    /// Provides an interface for the weightDecay M-function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function dw_y = weightDecay(m, n, up)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name= "argsOut"> Array of MWArray output arguments.</param>
    /// <param name= "argsIn"> Array of MWArray input arguments.</param>
    public void weightDecay(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn is bound positionally as m, n, up. argsOut is filled through the reference.
      mcr.EvaluateFunction("weightDecay", numArgsOut, ref argsOut, argsIn);
    }


    /// <summary>
    /// Provides a single output, 0-input Objectargs method interface to the xmlreadstring M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function tree = xmlreadstring(stringToParse, varargin)
    /// </remarks>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument tree.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray xmlreadstring()
    {
      // Called with no string at all; only tree is returned.
      return mcr.EvaluateFunction("xmlreadstring", new MWArray[]{});
    }


    /// <summary>
    /// Provides a single output, 1-input Objectargs method interface to the xmlreadstring M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function tree = xmlreadstring(stringToParse, varargin)
    /// </remarks>
    /// <param name="stringToParse">Input argument #1</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument tree.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray xmlreadstring(MWArray stringToParse)
    {
      // Only stringToParse is passed; the optional varargin part is empty on the M side.
      return mcr.EvaluateFunction("xmlreadstring", stringToParse);
    }


    /// <summary>
    /// Provides a single output, multiinput Objectargs method interface to the xmlreadstring M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function tree = xmlreadstring(stringToParse, varargin)
    /// </remarks>
    /// <param name="stringToParse">Input argument #1</param>
    /// <param name="varargin">Input arguments#2 through #2</param>
    /// <returns>Array of length 1 containing the following output arguments:
    /// <list type="table">
    /// <item>
    /// <term>result</term>
    /// <description> - An Objectarray containing the first output argument tree.
    /// </description>
    /// </item>
    /// </list>
    /// </returns>
    public MWArray xmlreadstring(MWArray stringToParse, params MWArray[] varargin)
    {
      // The fixed argument always goes first. varargin must not be null, because its Length is
      // read next.
      MWArray[] InputArguments= new MWArray[]{stringToParse};
      int TotalInputSize= InputArguments.Length;
      int numVararginArgs= varargin.Length;
      // Both branches give the same size. For example, one string plus two extras gives 3, and no
      // extras gives 1.
      int TotalVarargInSize= (numVararginArgs > 0 ? TotalInputSize + numVararginArgs : 
                              TotalInputSize);
      // The element type is MWArray, which lets the cast to MWArray[] below succeed.
      Array AllInputs= Array.CreateInstance(typeof(MWArray), TotalVarargInSize);
      int ctr, varargincnt;

      // After this loop ctr equals TotalInputSize, which is 1. That value becomes the offset for
      // the extra arguments.
      for (ctr= 0; ctr < TotalInputSize; ctr++) AllInputs.SetValue(InputArguments[ctr], 
                                                                   ctr);
      for (varargincnt= 0; varargincnt < numVararginArgs; varargincnt++)
      {
        // Extras keep their order and start right after the string. For two extras, varargin[0]
        // goes to slot 1 and varargin[1] to slot 2.
        AllInputs.SetValue(varargin[varargincnt], varargincnt + ctr);
      }
      // The M function receives the string followed by every extra as separate positional inputs.
      return mcr.EvaluateFunction("xmlreadstring", (MWArray[])AllInputs);
    }



    /// <summary>
    /// Provides the standard 0-input Objectargs method interface to the xmlreadstring M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function tree = xmlreadstring(stringToParse, varargin)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] xmlreadstring(int numArgsOut)
    {
      // The output count comes from the caller, and no inputs are passed.
      return mcr.EvaluateFunction(numArgsOut, "xmlreadstring", new MWArray[]{});
    }


    /// <summary>
    /// Provides the standard 1-input Objectargs method interface to the xmlreadstring M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function tree = xmlreadstring(stringToParse, varargin)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="stringToParse">Input argument #1</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] xmlreadstring(int numArgsOut, MWArray stringToParse)
    {
      // Returns the requested outputs starting with tree.
      return mcr.EvaluateFunction(numArgsOut, "xmlreadstring", stringToParse);
    }

    /// <summary>
    /// Provides the standard multiinput Objectargs method interface to the xmlreadstring M-function.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function tree = xmlreadstring(stringToParse, varargin)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name="stringToParse">Input argument #1</param>
    /// <param name="varargin">Input arguments#2 through #2</param>
    /// <returns>An Objectarray containing the output arguments.</returns>
    public MWArray[] xmlreadstring(int numArgsOut, MWArray stringToParse, params 
                                   MWArray[] varargin)
    {
      // This is the same argument layout as the single-output form; varargin must not be null here
      // either.
      MWArray[] InputArguments= new MWArray[]{stringToParse};
      int TotalInputSize= InputArguments.Length;
      int numVararginArgs= varargin.Length;
      int TotalVarargInSize= (numVararginArgs > 0 ? TotalInputSize + numVararginArgs : 
                              TotalInputSize);
      // The array is sized to one slot for the string plus one per extra.
      Array AllInputs= Array.CreateInstance(typeof(MWArray), TotalVarargInSize);
      int ctr, varargincnt;

      for (ctr= 0; ctr < TotalInputSize; ctr++) AllInputs.SetValue(InputArguments[ctr], 
                                                                   ctr);
      for (varargincnt= 0; varargincnt < numVararginArgs; varargincnt++)
      {
        // Extras are placed from slot ctr onward, so their relative order is preserved.
        AllInputs.SetValue(varargin[varargincnt], varargincnt + ctr);
      }
      // The merged inputs go to the runtime along with the caller's output count.
      return mcr.EvaluateFunction(numArgsOut, "xmlreadstring", 
                                  (MWArray[])AllInputs);
    }



    /// <summary>
    /// Provides an interface for the xmlreadstring M-function in which the input and output
    /// arguments are specified as an array of MWArrays.
    /// </summary>
    /// <remarks>
    /// M-Documentation:
    /// function tree = xmlreadstring(stringToParse, varargin)
    /// </remarks>
    /// <param name="numArgsOut">The number of output arguments to return.</param>
    /// <param name=" argsOut"> Array of MWArray output arguments.</param>
    /// <param name=" argsIn"> Array of MWArray input arguments.</param>
    public void xmlreadstring(int numArgsOut, ref MWArray[] argsOut, MWArray[] argsIn)
    {
      // argsIn is passed whole: the string first, then any extras. argsOut is filled through the
      // reference.
      mcr.EvaluateFunction("xmlreadstring", numArgsOut, ref argsOut, argsIn);
    }



    /// <summary>
    /// This method will cause a MATLAB figure window to behave as a modal dialog box.
    /// The method will not return until all the figure windows associated with this
    /// component have been closed.
    /// </summary>
    public void WaitForFiguresToDie()
    {
      // Blocks the calling thread until every figure window opened through the shared runtime has
      // been closed.
      mcr.WaitForFiguresToDie();
    }



    #endregion Methods

    #region Fields

    /// <summary internal= "true">
    /// The static mcr field is the _shared_ MATLAB Compiler Runtime instance used by this
    /// class.
    /// </summary>
    private static MWMCR mcr= null;

    /// <summary internal= "true">
    /// The ex_ field stores any exception encountered when attempting to initialize the
    /// MATLAB Compiler Runtime instance.
    /// </summary>
    private static Exception ex_= null;

    /// <summary internal= "true">
    /// Records whether this object has already been disposed.
    /// </summary>
    private bool disposed;
    #endregion Fields
  }
}
