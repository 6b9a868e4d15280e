{%template child2%}child2: a / b = $a / b$
{$template%}main: a - c = $a - c$
