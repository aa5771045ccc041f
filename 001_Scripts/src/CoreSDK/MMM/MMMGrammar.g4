grammar MMMGrammar;

// Rebuilt from the first commit's MMMGrammarParser.cs (rules, contexts, alternatives, literal names, actions).

@parser::header {
using TeldaLio;
}

@parser::members {
private Dictionary<string, object> memory = new Dictionary<string, object>();
private Dictionary<string, string> types = new Dictionary<string, string>();
private List<Dictionary<string, string>> dependencies = new List<Dictionary<string, string>>();
private List<Dictionary<string, string>> comadependencies = new List<Dictionary<string, string>>();
}

parse returns [object value]
    : statement {
    Dictionary<String,object> tmp = new Dictionary<String, object>();
    tmp.Add("value", $statement.ctx.value);
    tmp.Add("dependencies", dependencies);
    $value = tmp;
    tmp.Add("comadependencies", comadependencies);
}
    ;

statement returns [object value]
    : assignment* ifStatement {$value = $ifStatement.ctx.value;}
    ;

ifStatement returns [object value]
    : IF a=predicate THEN b=returnExpr {
  List<bool> all_predicates= new List<bool>();
  List<Object> all_vals= new List<Object>();
  all_predicates.Add($a.value);
  all_vals.Add($b.value);
}
      ( ELSE IF c=predicate THEN d=returnExpr {
        all_predicates.Add($c.value);
        all_vals.Add($d.value);
   }
      )*
      ELSE e=returnExpr {
        all_predicates.Add(true);
        all_vals.Add($e.value);
        for (int i=0; i<all_predicates.Count; i++){
            if(all_predicates[i]){
                $value = all_vals[i];
                break;
            }
        }
    }
    ;

returnExpr returns [object value]
    : RETURN 'int' intatom {$value = $intatom.value;}
    | RETURN 'float' floatatom {$value = $floatatom.value;}
    | RETURN 'string' stringatom {$value = $stringatom.value;}
    | RETURN 'bool' boolatom {$value = $boolatom.value;}
    | RETURN 'tag' stringatom {$value = $stringatom.value;}
    | RETURN 'int[]' stringatom {$value = $stringatom.value;}
    | RETURN 'float[]' stringatom {$value = $stringatom.value;}
    | RETURN 'bool[]' stringatom {$value = $stringatom.value;}
    | RETURN 'string[]' stringatom {$value = $stringatom.value;}
    | RETURN 'tag[]' stringatom {$value = $stringatom.value;}
    | '{' ifStatement '}' {$value = $ifStatement.value;}
    ;

assignment
    : ID '=' intatom { 
        if (!memory.ContainsKey($ID.text)){
            memory.Add($ID.text, $intatom.value);
            types.Add($ID.text, "int");
        }
        else{
            memory[$ID.text] = $intatom.value;
        }
    }
    | ID '=' floatatom { 
        if (!memory.ContainsKey($ID.text)){
            memory.Add($ID.text, $floatatom.value);
            types.Add($ID.text, "float");
        }
        else{
            memory[$ID.text] = $floatatom.value;
        }
    }
    | ID '=' stringatom { 
        if (!memory.ContainsKey($ID.text)){
            memory.Add($ID.text, $stringatom.value);
            types.Add($ID.text, "string");
        }
        else{
            memory[$ID.text] = $stringatom.value;
        }
    }
    | ID '=' boolatom { 
        if (!memory.ContainsKey($ID.text)){
            memory.Add($ID.text, $boolatom.value);
            types.Add($ID.text, "bool");
        }
        else{
            memory[$ID.text] = $boolatom.value;
        }
    }
    | ID '=' intExpression { 
        if (!memory.ContainsKey($ID.text)){
            memory.Add($ID.text, $intExpression.value);
            types.Add($ID.text, "int");
        }
        else{
            memory[$ID.text] = $intExpression.value;
        }
    }
    | ID '=' floatExpression { 
        if (!memory.ContainsKey($ID.text)){
            memory.Add($ID.text, $floatExpression.value);
            types.Add($ID.text, "float");
        }
        else{
            memory[$ID.text] = $floatExpression.value;
        }
    }
    ;

intExpression returns [int value]
    : a=multIntExpression { float tmp=$a.value; }
      ( '+' b=multIntExpression {$value = (int)(tmp + $b.value);}
      | '-' b=multIntExpression {$value = (int)(tmp - $b.value);}
      )
      ( '+' b=multIntExpression {$value = (int)($value + $b.value);}
      | '-' b=multIntExpression {$value = (int)($value - $b.value);}
      )*
    | a=multIntExpression {$value = (int)$a.value;}
    ;

floatExpression returns [float value]
    : a=multFloatExpression {$value = $a.value;}
      ( '+' b=multFloatExpression {$value = $value + $b.value;}
      | '-' b=multFloatExpression {$value = $value - $b.value;}
      )*
    ;

multIntExpression returns [float value]
    : a=intatom {$value = $a.value;}
      ( '*' b=intatom {$value = $value * $b.value;}
      | '/' b=intatom {$value = $value / $b.value;}
      )*
    ;

multFloatExpression returns [float value]
    : a=floatatom {$value = $a.value;}
      ( '*' b=floatatom {$value = $value * $b.value;}
      | '/' b=floatatom {$value = $value / $b.value;}
      )*
    ;

predicate returns [bool value]
    : a=orExpression {$value = $a.value;}
    ;

orExpression returns [bool value]
    : a=andExpression {$value = $a.value;} ( OR a=andExpression {$value |= $a.value;} )*
    ;

andExpression returns [bool value]
    : a=relationalExpression {$value = $a.value;} ( AND a=relationalExpression {$value &= $a.value;} )*
    ;

relationalExpression returns [bool value]
    : a=intatom '<=' b=intatom {$value = ($a.value <= $b.value);}
    | a=intatom '<' b=intatom {$value = ($a.value < $b.value);}
    | a=intatom '>=' b=intatom {$value = ($a.value >= $b.value);}
    | a=intatom '>' b=intatom {$value = ($a.value > $b.value);}
    | a=intatom '==' b=intatom {$value = ($a.value == $b.value);}
    | a=intatom '!=' b=intatom {$value = ($a.value != $b.value);}
    | f=floatatom '<=' g=floatatom {$value = ($f.value <= $g.value);}
    | f=floatatom '<' g=floatatom {$value = ($f.value < $g.value);}
    | f=floatatom '>=' g=floatatom {$value = ($f.value >= $g.value);}
    | f=floatatom '>' g=floatatom {$value = ($f.value > $g.value);}
    | f=floatatom '==' g=floatatom {$value = ($f.value == $g.value);}
    | f=floatatom '!=' g=floatatom {$value = ($f.value != $g.value);}
    | c=boolatom {$value =  $c.value;}
    | d=stringatom '==' e=stringatom {$value = String.Equals($d.value, $e.value);}
    | d=stringatom '!=' e=stringatom {$value = ! String.Equals($d.value, $e.value);}
    ;

boolatom returns [bool value]
    : BOOLEAN {$value = Convert.ToBoolean($BOOLEAN.text);}
    | 'get<bool>(' a=STRING ',' b=STRING ',' c=BOOLEAN ',' d=BOOLEAN ')' {
        if(RuleEvaluationManager.IsSettingListener){
            dependencies.Add(new Dictionary<string, string>(){{"key",$a.text.Trim('"',' ')},{"tag",$b.text.Trim('"',' ')}});
        }                  
        $value = Convert.ToBoolean(PersistentDB.getInstance().Get<bool>($a.text.Trim('"',' '),Convert.ToBoolean($c.text),Convert.ToBoolean($d.text),$b.text.Trim('"',' ')));
    }
    | 'coma<bool>(' a=STRING ',' b=STRING ')' {
        if(RuleEvaluationManager.IsSettingListener){
            comadependencies.Add(new Dictionary<string, string>(){{"key",$a.text.Trim('"',' ')},{"tag",$b.text.Trim('"',' ')},{ "type","bool" }});
        }                  
        $value = Convert.ToBoolean(CoMaClient.getExistingInstance().Get<bool>($a.text.Trim('"',' '),$b.text.Trim('"',' '),false));
    }
    | '(' predicate ')' { $value = $predicate.ctx.value; }
    | '!(' predicate ')' { $value = !$predicate.ctx.value; }
    | '(' boolatom ')' { $value = $boolatom.ctx.value; }
    | '!' predicate { $value = !$predicate.ctx.value; }
    | 'has(' a=STRING ',' b=STRING ',' c=BOOLEAN ')' {
        if(RuleEvaluationManager.IsSettingListener){
            dependencies.Add(new Dictionary<string, string>(){{"key",$a.text.Trim('"',' ')},{"tag",$b.text.Trim('"',' ')}});
        }                  
        $value = PersistentDB.getInstance().Has($a.text.Trim('"',' '),Convert.ToBoolean($c.text),$b.text.Trim('"',' '));
    }
    | 'segment(' a=INTEGER ',' b=STRING ',' c=INTEGER ',' d=INTEGER ',' e=STRING ')' { $value = RuleEvaluationManager.Segment(Convert.ToInt16($a.text),$b.text.Trim('"',' '),Convert.ToInt16($c.text),Convert.ToInt16($d.text),$e.text.Trim('"',' ')); }
    | ID { 
        bool temp=false;
        if (memory.ContainsKey($ID.text)){
            if(types[$ID.text]=="bool"){
                temp=Convert.ToBoolean(memory[$ID.text]);
            }
            else{
                Console.WriteLine("Error , type mismatch for "+$ID.text);
            }
        }
        else{
            Console.WriteLine("Error, unassigned variable "+$ID.text);
        }
        $value=temp;
    }
    ;

intatom returns [long value]
    : INTEGER {$value = Convert.ToInt64($INTEGER.text);}
    | 'get<int>(' a=STRING ',' b=STRING ',' c=INTEGER ',' d=BOOLEAN ')' {
        if(RuleEvaluationManager.IsSettingListener){
            dependencies.Add(new Dictionary<string, string>(){{"key",$a.text.Trim('"',' ')},{"tag",$b.text.Trim('"',' ')}});
        }                  
        $value = Convert.ToInt64((PersistentDB.getInstance().Get<int>($a.text.Trim('"',' '),Convert.ToInt32($c.text),Convert.ToBoolean($d.text),$b.text.Trim('"',' '))));
    }
    | 'get<long>(' a=STRING ',' b=STRING ',' c=INTEGER ',' d=BOOLEAN ')' {
        if(RuleEvaluationManager.IsSettingListener){
            dependencies.Add(new Dictionary<string, string>(){{"key",$a.text.Trim('"',' ')},{"tag",$b.text.Trim('"',' ')}});
        }                  
        $value = PersistentDB.getInstance().Get<long>($a.text.Trim('"',' '),Convert.ToInt64($c.text),Convert.ToBoolean($d.text),$b.text.Trim('"',' '));
    }
    | 'coma<long>(' a=STRING ',' b=STRING ')' {
        if(RuleEvaluationManager.IsSettingListener){
            comadependencies.Add(new Dictionary<string, string>(){{"key",$a.text.Trim('"',' ')},{"tag",$b.text.Trim('"',' ')},{ "type","long" }});
        }                  
        $value = CoMaClient.getExistingInstance().Get<long>($a.text.Trim('"',' '),$b.text.Trim('"',' '),0L);
    }
    | '(' intExpression ')' { $value = $intExpression.ctx.value; }
    | 'lastx(' a=STRING ',' b=INTEGER ')' { $value = LedgerManager.getInstance().SinceLastX($a.text.Trim('"',' '), Convert.ToInt64($b.text)); }
    | 'lastxinyz(' a=STRING ',' b=INTEGER ',' c=STRING ',' d=INTEGER ',' e=STRING ',' f=INTEGER ')' { $value = LedgerManager.getInstance().LastXinYZ($a.text.Trim('"',' '), Convert.ToInt64($b.text),$c.text.Trim('"',' '), Convert.ToInt64($d.text),$e.text.Trim('"',' '), Convert.ToInt64($f.text)); }
    | 'timesincelastrecord(' a=STRING ')' { $value = LedgerManager.getInstance().TimeSinceLastRecord($a.text.Trim('"',' '), "default", "default", "default"); }
    | 'timesincelastrecord(' a=STRING ',' b=STRING ')' { $value = LedgerManager.getInstance().TimeSinceLastRecord($a.text.Trim('"',' '), $b.text.Trim('"',' '), "default", "default"); }
    | 'timesincelastrecord(' a=STRING ',' b=STRING ',' c=STRING ')' { $value = LedgerManager.getInstance().TimeSinceLastRecord($a.text.Trim('"',' '), $b.text.Trim('"',' '), $c.text.Trim('"',' '), "default"); }
    | 'timesincelastrecord(' a=STRING ',' b=STRING ',' c=STRING ',' d=STRING ')' { $value = LedgerManager.getInstance().TimeSinceLastRecord($a.text.Trim('"',' '), $b.text.Trim('"',' '), $c.text.Trim('"',' '), $d.text.Trim('"',' ')); }
    | 'timesince(' a=INTEGER ')' { $value = TimeManager.Instance.TimeSince(Convert.ToInt64($a.text.Trim('"',' '))); }
    | 'timeto(' f=STRING ')' { $value = TimeManager.TimeTo(Convert.ToString($f.text.Trim('"',' '))); }
    | 'runledgerquery(' a=STRING ',' g=INTEGER ')' { $value = LedgerManager.getInstance().RunLedgerQuery($a.text.Trim('"',' '), Convert.ToInt64($g.text)); }
    | 'runledgerquery(' a=STRING ',' g=INTEGER ',' b=ID ')' { $value = LedgerManager.getInstance().RunLedgerQuery(String.Format($a.text.Trim('"',' '),""+memory[$b.text]), Convert.ToInt64($g.text)); }
    | 'runledgerquery(' a=STRING ',' g=INTEGER ',' b=ID ',' c=ID ')' { $value = LedgerManager.getInstance().RunLedgerQuery(String.Format($a.text.Trim('"',' '),""+memory[$b.text],""+memory[$c.text]), Convert.ToInt64($g.text)); }
    | 'runledgerquery(' a=STRING ',' g=INTEGER ',' b=ID ',' c=ID ',' d=ID ')' { $value = LedgerManager.getInstance().RunLedgerQuery(String.Format($a.text.Trim('"',' '),""+memory[$b.text],""+memory[$c.text],""+memory[$d.text]), Convert.ToInt64($g.text)); }
    | 'runledgerquery(' a=STRING ',' g=INTEGER ',' b=ID ',' c=ID ',' d=ID ',' e=ID ')' { $value = LedgerManager.getInstance().RunLedgerQuery(String.Format($a.text.Trim('"',' '),""+memory[$b.text],""+memory[$c.text],""+memory[$d.text],""+memory[$e.text]), Convert.ToInt64($g.text)); }
    | ID { 
        long temp=0;
        if (memory.ContainsKey($ID.text)){
            if(types[$ID.text]=="int"){
                temp=Convert.ToInt64(memory[$ID.text]);
            }
            else{
                Console.WriteLine("Error , type mismatch for "+$ID.text);
            }
        }
        else{
            Console.WriteLine("Error, unassigned variable "+$ID.text);
        }
        $value=temp;
    }
    | '(' intatom ')' { $value=$intatom.ctx.value; }
    ;

floatatom returns [float value]
    : FLOAT {$value = Convert.ToSingle($FLOAT.text, System.Globalization.CultureInfo.InvariantCulture);}
    | 'get<float>(' a=STRING ',' b=STRING ',' c=FLOAT ',' d=BOOLEAN ')' {
        if(RuleEvaluationManager.IsSettingListener){
            dependencies.Add(new Dictionary<string, string>(){{"key",$a.text.Trim('"',' ')},{"tag",$b.text.Trim('"',' ')}});
        }                  
        $value =PersistentDB.getInstance().Get<float>($a.text.Trim('"',' '),Convert.ToSingle($c.text, System.Globalization.CultureInfo.InvariantCulture),Convert.ToBoolean($d.text),$b.text.Trim('"',' '));
    }
    | 'coma<double>(' a=STRING ',' b=STRING ')' {
        if(RuleEvaluationManager.IsSettingListener){
            comadependencies.Add(new Dictionary<string, string>(){{"key",$a.text.Trim('"',' ')},{"tag",$b.text.Trim('"',' ')},{ "type","double" }});
        }                  
        $value = Convert.ToSingle(CoMaClient.getExistingInstance().Get<double>($a.text.Trim('"',' '),$b.text.Trim('"',' '),0.0));
    }
    | 'aggregate(' a=STRING ')' { $value = LedgerManager.getInstance().Aggregate($a.text.Trim('"',' '), "default", "default", "default"); }
    | 'aggregate(' a=STRING ',' b=STRING ')' { $value = LedgerManager.getInstance().Aggregate($a.text.Trim('"',' '), $b.text.Trim('"',' '), "default","default"); }
    | 'aggregate(' a=STRING ',' b=STRING ',' c=STRING ')' { $value = LedgerManager.getInstance().Aggregate($a.text.Trim('"',' '), $b.text.Trim('"',' '), $c.text.Trim('"',' '), "default"); }
    | 'aggregate(' a=STRING ',' b=STRING ',' c=STRING ',' d=STRING ')' { $value = LedgerManager.getInstance().Aggregate($a.text.Trim('"',' '), $b.text.Trim('"',' '), $c.text.Trim('"',' '), $d.text.Trim('"',' ')); }
    | '(' floatExpression ')' { $value = $floatExpression.ctx.value; }
    | 'random()' { $value = Convert.ToSingle(RuleEvaluationManager.random.NextDouble()); }
    | ID { 
        float temp=0;
        if (memory.ContainsKey($ID.text)){
            if(types[$ID.text]=="float"){
                temp=Convert.ToSingle(memory[$ID.text]);
            }
            else{
                Console.WriteLine("Error , type mismatch for "+$ID.text);
            }
        }
        else{
            Console.WriteLine("Error, unassigned variable "+$ID.text);
        }
        $value=temp;
    }
    | '(' floatatom ')' { $value=$floatatom.ctx.value; }
    ;

stringatom returns [string value]
    : STRING {$value = Convert.ToString($STRING.text.Trim('"',' '));}
    | 'get<string>(' a=STRING ',' b=STRING ',' c=STRING ',' d=BOOLEAN ')' {
        if(RuleEvaluationManager.IsSettingListener){
            dependencies.Add(new Dictionary<string, string>(){{"key",$a.text.Trim('"',' ')},{"tag",$b.text.Trim('"',' ')}});
        }                  
        $value= PersistentDB.getInstance().Get<string>($a.text.Trim('"',' '),Convert.ToString($c.text.Trim('"',' ')),Convert.ToBoolean($d.text),$b.text.Trim('"',' '));
    }
    | 'coma<string>(' a=STRING ',' b=STRING ')' {
        if(RuleEvaluationManager.IsSettingListener){
            comadependencies.Add(new Dictionary<string, string>(){{"key",$a.text.Trim('"',' ')},{"tag",$b.text.Trim('"',' ')},{ "type","string" }});
        }                  
        $value = CoMaClient.getExistingInstance().Get<string>($a.text.Trim('"',' '),$b.text.Trim('"',' '),null);
    }
    | ID { 
        string temp="";
        if (memory.ContainsKey($ID.text)){
            if(types[$ID.text]=="string"){
                temp=Convert.ToString(memory[$ID.text]);
            }
            else{
                Console.WriteLine("Error , type mismatch for "+$ID.text);
            }
        }
        else{
            Console.WriteLine("Error, unassigned variable "+$ID.text);
        }
        $value=temp;
    }
    | '(' stringatom ')' { $value=$stringatom.ctx.value; }
    ;

IF : 'if';
THEN : 'then';
ELSE : 'else';
OR : 'or';
AND : 'and';
RETURN : 'return';
BOOLEAN : 'true' | 'false';
ID : [a-zA-Z_] [a-zA-Z_0-9]*;
STRING : '"' (~["\r\n])* '"';
INTEGER : '-'? [0-9]+;
FLOAT : '-'? ([0-9]+ '.' [0-9]* | '.' [0-9]+);
SPACE : [ \t\r\n]+ -> skip;
